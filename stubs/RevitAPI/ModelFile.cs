/*
 * The stand-in's model file: what Application.OpenDocumentFile reads (a project, or the template
 * SLBT_szablon.rte) and Document.SaveAs writes. Plain text, one element a line, fields separated by
 * tabs; lengths in mm; a line starting with '#' is a comment. A line names only ids given above it.
 *
 *   binding   type|instance  <categories, comma-separated>  <GUID>  <name>  <data type>
 *   material  <id>  <name>
 *   level     <id>  <name>
 *   walltype  <id>  <name>  Exterior|Interior  <interior shell layers>  <exterior shell layers>  <layers>
 *             (layers from the exterior face, comma-separated, each <width>:Structure|Insulation:<material id or ->)
 *   wall      <id>  <name>  <wall type id>  <level id>  <x,y start>  <x,y end>  <height>
 *             (the wall's centre line, at z = 0)
 *   family    <id>  <name>  <category>  Hosted|CurveBased|CurveDrivenStructural
 *   symbol    <id>  <name>  <family id>  <width or ->  <height or ->   (a door or window type's size)
 *   instance  <id>  <symbol id>  <host id or ->  <level id or ->  <x,y,z>  or  <x,y,z;x,y,z>
 *             (a point: a door or window at the bottom centre of its opening; a line: a lintel)
 *   opening   <id>  <wall id>  <x,y,z>  <x,y,z>   (a rectangular wall opening by two opposite corners)
 *   param     <element id>  <shared parameter name>  <value>
 *             (a value of a bound shared parameter: text, an integer, an element id, or a double in
 *             Revit's internal units, feet)
 * Categories are OST_Walls, OST_Doors, OST_Windows and OST_StructuralFraming.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static class ModelFile
    {
        const double Mm = 304.8;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static double Num(string s) => double.Parse(s, Inv);
        static string Text(double d) => d.ToString("0.####", Inv);
        static ElementId Id(string s) => s == "-" ? null : new ElementId(int.Parse(s));
        static XYZ Point(string s)
        {
            double[] c = s.Split(',').Select(v => Num(v) / Mm).ToArray();
            return new XYZ(c[0], c[1], c.Length > 2 ? c[2] : 0);
        }
        static string Text(XYZ p, bool z = true) => Text(p.X * Mm) + "," + Text(p.Y * Mm) + (z ? "," + Text(p.Z * Mm) : "");
        static T Parse<T>(string s) => (T)Enum.Parse(typeof(T), s);

        public static Document Read(ApplicationServices.Application application, string path)
        {
            var doc = new Document(application);
            foreach (string[] f in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t')))
            {
                Element Get(int i) => doc.GetElement(Id(f[i]));
                int id = f[0] == "binding" || f[0] == "param" ? 0 : int.Parse(f[1]);
                switch (f[0])
                {
                    case "binding":
                        var categories = new CategorySet();
                        foreach (string c in f[2].Split(',')) categories.Insert(new Category { Id = Parse<BuiltInCategory>(c) });
                        doc.ParameterBindings.Insert(new ExternalDefinition(new Guid(f[3]), f[4], f[5]),
                            f[1] == "type" ? new TypeBinding { Categories = categories } : new InstanceBinding { Categories = categories }, BuiltInParameterGroup.INVALID);
                        break;
                    case "material":
                        doc.Add(new Material { Name = f[2] }, id);
                        break;
                    case "level":
                        doc.Add(new Level { Name = f[2] }, id);
                        break;
                    case "walltype":
                        var structure = new CompoundStructure();
                        structure.SetLayers(f[6].Split(',').Select(l => l.Split(':'))
                            .Select(l => new CompoundStructureLayer(Num(l[0]) / Mm, Parse<MaterialFunctionAssignment>(l[1]), Id(l[2]))).ToList());
                        structure.SetNumberOfShellLayers(ShellLayerType.Interior, int.Parse(f[4]));
                        structure.SetNumberOfShellLayers(ShellLayerType.Exterior, int.Parse(f[5]));
                        doc.Add(new WallType { Name = f[2], Function = Parse<WallFunction>(f[3]), structure = structure }, id);
                        break;
                    case "wall":
                        doc.Add(new Wall { Name = f[2], WallType = (WallType)Get(3), LevelId = Id(f[4]), height = Num(f[7]) / Mm,
                            Location = new LocationCurve { Curve = Line.CreateBound(Point(f[5]), Point(f[6])) } }, id);
                        break;
                    case "family":
                        doc.Add(new Family { Name = f[2], category = Parse<BuiltInCategory>(f[3]), FamilyPlacementType = Parse<FamilyPlacementType>(f[4]) }, id);
                        break;
                    case "symbol":
                        var symbol = new FamilySymbol { Name = f[2], Family = (Family)Get(3) };
                        if (f[4] != "-") symbol.parameters.Add(new Parameter(new ExternalDefinition(Guid.Empty, "Width", "LENGTH"), Num(f[4]) / Mm) { BuiltIn = BuiltInParameter.FAMILY_WIDTH_PARAM });
                        if (f[5] != "-") symbol.parameters.Add(new Parameter(new ExternalDefinition(Guid.Empty, "Height", "LENGTH"), Num(f[5]) / Mm) { BuiltIn = BuiltInParameter.FAMILY_HEIGHT_PARAM });
                        doc.Add(symbol, id);
                        break;
                    case "instance":
                        var symbolOf = (FamilySymbol)Get(2);
                        symbolOf.Activate();   // a placed type is active
                        XYZ[] points = f[5].Split(';').Select(Point).ToArray();
                        doc.Add(new FamilyInstance { Symbol = symbolOf, Name = symbolOf.Name, Host = Get(3), LevelId = Id(f[4]) ?? ElementId.InvalidElementId,
                            Location = points.Length == 1 ? new LocationPoint { Point = points[0] } : new LocationCurve { Curve = Line.CreateBound(points[0], points[1]) } }, id);
                        break;
                    case "opening":
                        doc.Add(new Opening { Name = "Opening", Host = Get(2), BoundaryRect = new List<XYZ> { Point(f[3]), Point(f[4]) } }, id);
                        break;
                    case "param":
                        Parameter parameter = Get(1).LookupParameter(f[2]);
                        parameter.value = parameter.StorageType switch
                        {
                            StorageType.String => f[3],
                            StorageType.Integer => int.Parse(f[3]),
                            StorageType.ElementId => Id(f[3]),
                            _ => (object)Num(f[3]),
                        };
                        break;
                    default:
                        throw new InvalidDataException($"{path}: unknown line '{f[0]}'");
                }
            }
            return doc;
        }

        public static void Write(Document doc, string path)
        {
            var lines = new List<string> { "# Landarex stand-in model file (see ModelFile.cs in stubs/RevitAPI). Lengths in mm." };
            void Line(params object[] fields) => lines.Add(string.Join("\t", fields));
            string Ref(Element e) => e == null ? "-" : e.Id.ToString();
            string IdText(ElementId id) => id == null || id.IntegerValue < 0 ? "-" : id.ToString();
            string BuiltIn(Element e, BuiltInParameter p) => e.get_Parameter(p) is Parameter v ? Text(v.AsDouble() * Mm) : "-";

            foreach (var (definition, binding) in doc.ParameterBindings.bindings)
                Line("binding", binding is TypeBinding ? "type" : "instance", string.Join(",", binding.Categories.categories), definition.GUID, definition.Name, definition.DataType);
            var elements = doc.Elements.ToList();
            foreach (Material e in elements.OfType<Material>()) Line("material", e.Id, e.Name);
            foreach (Level e in elements.OfType<Level>()) Line("level", e.Id, e.Name);
            foreach (WallType e in elements.OfType<WallType>())
                Line("walltype", e.Id, e.Name, e.Function, e.structure.GetNumberOfShellLayers(ShellLayerType.Interior), e.structure.GetNumberOfShellLayers(ShellLayerType.Exterior),
                    string.Join(",", e.structure.GetLayers().Select(l => Text(l.Width * Mm) + ":" + l.Function + ":" + IdText(l.MaterialId))));
            foreach (Wall e in elements.OfType<Wall>())
                Line("wall", e.Id, e.Name, Ref(e.WallType), IdText(e.LevelId), Text(e.Line.GetEndPoint(0), false), Text(e.Line.GetEndPoint(1), false), Text(e.height * Mm));
            foreach (Family e in elements.OfType<Family>()) Line("family", e.Id, e.Name, e.category, e.FamilyPlacementType);
            foreach (FamilySymbol e in elements.OfType<FamilySymbol>())
                Line("symbol", e.Id, e.Name, Ref(e.Family), BuiltIn(e, BuiltInParameter.FAMILY_WIDTH_PARAM), BuiltIn(e, BuiltInParameter.FAMILY_HEIGHT_PARAM));
            foreach (FamilyInstance e in elements.OfType<FamilyInstance>())
                Line("instance", e.Id, Ref(e.Symbol), Ref(e.Host), IdText(e.LevelId), e.Location is LocationPoint p ? Text(p.Point)
                    : Text(((LocationCurve)e.Location).Curve.GetEndPoint(0)) + ";" + Text(((LocationCurve)e.Location).Curve.GetEndPoint(1)));
            foreach (Opening e in elements.OfType<Opening>()) Line("opening", e.Id, Ref(e.Host), Text(e.BoundaryRect[0]), Text(e.BoundaryRect[1]));
            foreach (Element e in elements)
                foreach (Parameter p in e.parameters.Where(p => p.BuiltIn == null && p.value != null))
                    Line("param", e.Id, p.Definition.Name, p.value is double d ? d.ToString("R", Inv) : p.value);
            File.WriteAllLines(path, lines);
        }
    }
}
