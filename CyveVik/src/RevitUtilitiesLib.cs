/*
 * Revit helpers CyveVik imports: a wall's lines and layers, a parameter by name, and cm to Revit's
 * internal feet.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CyveVik;

namespace RevitUtilitiesLib
{
    public static class Extensions
    {
        public enum WallPosition
        {
            CoreCenter,
            WallCenter
        }

        public class WallStructure
        {
            public IList<CompoundStructureLayer> Layers { get; internal set; }
        }

        /// <summary>The wall's centre line, or the centre line of its core (the layers between the shells).</summary>
        public static Line GetWallLine(this Wall wall, WallPosition position)
        {
            Line line = (Line)((LocationCurve)wall.Location).Curve;
            if (position == WallPosition.WallCenter)
            {
                return line;
            }
            CompoundStructure structure = wall.WallType.GetCompoundStructure();
            IList<CompoundStructureLayer> layers = structure.GetLayers();
            double exterior = layers.Take(structure.GetNumberOfShellLayers(ShellLayerType.Exterior)).Sum(l => l.Width);
            double interior = layers.Reverse().Take(structure.GetNumberOfShellLayers(ShellLayerType.Interior)).Sum(l => l.Width);
            XYZ offset = wall.Orientation * ((interior - exterior) / 2);
            return Line.CreateBound(line.GetEndPoint(0) + offset, line.GetEndPoint(1) + offset);
        }

        /// <summary>The wall's layers from the exterior face, or only its core's.</summary>
        public static WallStructure GetStructure(this Wall wall, bool coreOnly)
        {
            CompoundStructure structure = wall.WallType.GetCompoundStructure();
            IList<CompoundStructureLayer> layers = structure.GetLayers();
            int interior = coreOnly ? structure.GetNumberOfShellLayers(ShellLayerType.Interior) : 0;
            int exterior = coreOnly ? structure.GetNumberOfShellLayers(ShellLayerType.Exterior) : 0;
            return new WallStructure { Layers = layers.Skip(exterior).Take(layers.Count - interior - exterior).ToList() };
        }
    }

    /// <summary>One parameter of an element, by built-in id or by name; reads give null and writes nothing when the element lacks it.</summary>
    public class Params
    {
        readonly Parameter parameter;

        public Params(Element element, BuiltInParameter parameterId)
        {
            parameter = element.get_Parameter(parameterId);
        }

        public Params(Element element, string name)
        {
            parameter = element.LookupParameter(name);
        }

        public Params(HoleInstance hole, string name) : this(hole.Element, name)
        {
        }

        public bool HasValue => parameter != null;

        public void Set(double value) => parameter?.Set(value);

        public void Set(string value) => parameter?.Set(value);

        public string AsString() => parameter?.AsString();
    }

    public static class Conv
    {
        /// <summary>Centimetres to Revit's internal feet.</summary>
        public static double cm(double value) => value / CyveVik.CyveVik.ImperialDutRatio(DisplayUnitType.DUT_CENTIMETERS);
    }
}
