/*
 * The Landarex quantities report of the active document (CyveVik.LandarexRaport): the walls of the
 * wall types NewWallType made, the lintels Addbeam placed, and the insulation of those walls,
 * written as an Excel workbook from the add-in's template or as a PDF. The README ("Quantities
 * report") states what the rows hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using OfficeOpenXml;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace CyveVik
{
    public static class RaportClass
    {
        public class WallRaportItem
        {
            public string Name { get; set; }
            public double Area { get; set; }
            public double Volume { get; set; }
        }

        public class BeamRaportItem
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public double Length { get; set; }
        }

        public class InsulationRaportItem
        {
            public string Name { get; set; }
            public double Thickness { get; set; }
            public double Area { get; set; }
        }

        const double Foot = 0.3048;

        /// <summary>
        /// One row per wall type that NewWallType made (its SLBT_Product is set), with the walls' area
        /// less their openings in m², and times the block layers' thickness in m³; null when there is none.
        /// </summary>
        public static ArrayList RaportWalls(ExternalCommandData commandData)
        {
            var rows = LandarexWalls(commandData).GroupBy(w => w.WallType.Name).Select(g => new WallRaportItem
            {
                Name = g.Key,
                Area = g.Sum(NetArea),
                Volume = g.Sum(w => NetArea(w) * Layers(w, MaterialFunctionAssignment.Structure).Sum(l => l.Width) * Foot),
            }).ToList();
            return rows.Count == 0 ? null : new ArrayList(rows);
        }

        /// <summary>One row per lintel type Addbeam placed (named in SLBT_BeamType), with their count and length in m; null when there is none.</summary>
        public static List<BeamRaportItem> RaportBeams(ExternalCommandData commandData)
        {
            var rows = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document)
                .OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance))
                .Where(b => !string.IsNullOrEmpty(b.LookupParameter("SLBT_BeamType")?.AsString()))
                .GroupBy(b => b.LookupParameter("SLBT_BeamType").AsString())
                .Select(g => new BeamRaportItem { Name = g.Key, Count = g.Count(), Length = g.Sum(b => ((b.Location as LocationCurve)?.Curve.Length ?? 0) * Foot) })
                .ToList();
            return rows.Count == 0 ? null : rows;
        }

        /// <summary>One row per insulation material and thickness (mm) in the walls of RaportWalls, with its area in m².</summary>
        public static List<InsulationRaportItem> RaportInsulation(ExternalCommandData commandData)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            return (from w in LandarexWalls(commandData)
                    from l in Layers(w, MaterialFunctionAssignment.Insulation)
                    group NetArea(w) by (name: document.GetElement(l.MaterialId)?.Name ?? "", thickness: Math.Round(l.Width * Foot * 1000)) into g
                    select new InsulationRaportItem { Name = g.Key.name, Thickness = g.Key.thickness, Area = g.Sum() }).ToList();
        }

        /// <summary>
        /// Fills the template's sheet, whose first three rows head the walls, lintels and insulation,
        /// with each section's rows under its heading.
        /// </summary>
        public static void ExcellRaport(ArrayList walls, List<BeamRaportItem> beams, List<InsulationRaportItem> insulation, string templatePath, string path)
        {
            using (var package = new ExcelPackage(new FileInfo(path), new FileInfo(templatePath)))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                List<object[]>[] sections = Sections(walls, beams, insulation);
                for (int s = sections.Length - 1; s >= 0; s--)
                {
                    if (sections[s].Count > 0)
                    {
                        sheet.InsertRow(s + 2, sections[s].Count);
                    }
                    for (int r = 0; r < sections[s].Count; r++)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            sheet.Cells[s + 2 + r, c + 1].Value = sections[s][r][c];
                        }
                    }
                }
                package.Save();
            }
        }

        /// <summary>Writes the three sections as tables of text on A4 pages.</summary>
        public static void PDFRaport(ArrayList walls, List<BeamRaportItem> beams, List<InsulationRaportItem> insulation, string apppath, string path)
        {
            string[][] headings =
            {
                new[] { "Ściany", "Powierzchnia [m²]", "Objętość bloczków [m³]" },
                new[] { "Nadproża", "Liczba [szt.]", "Długość [m]" },
                new[] { "Izolacja", "Grubość [mm]", "Powierzchnia [m²]" },
            };
            var builder = new PdfDocumentBuilder();
            // Arial where Windows has it, else DejaVu Sans (Debian's fonts-dejavu-core).
            string fontFile = new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"), "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" }.First(File.Exists);
            PdfDocumentBuilder.AddedFont font = builder.AddTrueTypeFont(File.ReadAllBytes(fontFile));
            PdfPageBuilder page = builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
            double y = 800;
            void Line(IList<object> cells, double size)
            {
                if (y < 40)
                {
                    page = builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
                    y = 800;
                }
                for (int c = 0; c < cells.Count; c++)
                {
                    page.AddText(Convert.ToString(cells[c], CultureInfo.InvariantCulture), size, new PdfPoint(40 + c * 180, y), font);
                }
                y -= size * 1.6;
            }
            Line(new object[] { "Zestawienie LANDAREX" }, 16);
            List<object[]>[] sections = Sections(walls, beams, insulation);
            for (int s = 0; s < sections.Length; s++)
            {
                y -= 10;
                Line(headings[s], 11);
                sections[s].ForEach(row => Line(row, 10));
            }
            File.WriteAllBytes(path, builder.Build());
        }

        static List<object[]>[] Sections(ArrayList walls, List<BeamRaportItem> beams, List<InsulationRaportItem> insulation) => new[]
        {
            (walls ?? new ArrayList()).Cast<WallRaportItem>().Select(w => new object[] { w.Name, Math.Round(w.Area, 2), Math.Round(w.Volume, 3) }).ToList(),
            (beams ?? new List<BeamRaportItem>()).Select(b => new object[] { b.Name, b.Count, Math.Round(b.Length, 2) }).ToList(),
            (insulation ?? new List<InsulationRaportItem>()).Select(i => new object[] { i.Name, i.Thickness, Math.Round(i.Area, 2) }).ToList(),
        };

        static IEnumerable<Wall> LandarexWalls(ExternalCommandData commandData)
        {
            Guid.TryParse("8a714645-bbd0-40d2-adb1-376fbc530c4b", out var product);
            return new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document).OfClass(typeof(Wall)).Cast<Wall>()
                .Where(w => !string.IsNullOrEmpty(w.WallType.get_Parameter(product)?.AsString()));
        }

        static IEnumerable<CompoundStructureLayer> Layers(Wall wall, MaterialFunctionAssignment function) =>
            wall.WallType.GetCompoundStructure().GetLayers().Where(l => l.Function == function);

        /// <summary>The wall's face (length by height) less its doors, windows and openings, in m².</summary>
        static double NetArea(Wall wall)
        {
            BoundingBoxXYZ box = ((Solid)wall.get_Geometry(new Options()).First()).GetBoundingBox();
            double openings = wall.FindInserts(true, false, false, false).Select(id => wall.Document.GetElement(id))
                .Select(e => e is FamilyInstance fi ? holeFactory.Create(fi) : holeFactory.Create((Opening)e))
                .Sum(h => h.Dimensions().X * h.Dimensions().Z);
            return (((LocationCurve)wall.Location).Curve.Length * (box.Max.Z - box.Min.Z) - openings) * Foot * Foot;
        }
    }
}
