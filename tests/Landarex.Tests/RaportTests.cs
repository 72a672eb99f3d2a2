/*
 * Prepares the sample model with two Landarex wall types and one L24 lintel over a door, then runs
 * RaportClass to gather wall, lintel and insulation rows. The rows are written both as an Excel
 * file from the template and as a PDF. Both files are read back, with EPPlus and PdfPig, and
 * compared with the same Expected table. A model without Landarex elements gives no wall or lintel
 * rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CyveVik;
using OfficeOpenXml;
using UglyToad.PdfPig;
using Xunit;

namespace Landarex.Tests
{
    /// <summary>RaportClass on the sample model after NewWallType and Addbeam; LandarexRaport itself names WPF and is not called.</summary>
    public class RaportTests
    {
        static readonly string DataDir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data");
        /// <summary>
        /// The same Product and Thickness GUIDs as in CyveVikTests.
        /// </summary>
        static readonly string Product = "8a714645-bbd0-40d2-adb1-376fbc530c4b", Thickness = "4b014338-15da-4e69-8a30-d7a9552a660f";

        static ArrayList Block(string name, string mm) => new ArrayList
        {
            new ClassDefinitions.Param { ParameterId = new System.Guid(Product), Value = name, RevitGroupId = 1 },
            new ClassDefinitions.Param { ParameterId = new System.Guid(Thickness), Value = mm, RevitGroupId = 1 },
        };

        /// <summary>Wall A: Brick 240 with 100 mm of wool, two 1.2 x 1.5 m windows. Wall B: Block 120, a 0.9 x 2 m door with an L24 over it and a 0.8 x 2.1 m opening.</summary>
        static ExternalCommandData Landarex()
        {
            var data = CyveVikTests.Open();
            var doc = data.Application.ActiveUIDocument.Document;
            // Wall 5 becomes Brick+Wool_100 and wall 6 becomes Block 120 with no insulation; the
            // first hole of wall 6, the door, then gets the L24.
            CyveVik.CyveVik.NewWallType(data, DataDir, "Brick", Block("Brick", "240"), "Wool", 100, (Wall)doc.GetElement(new ElementId(5)));
            CyveVik.CyveVik.NewWallType(data, DataDir, "Block 120", Block("Block", "120"), "", 100, (Wall)doc.GetElement(new ElementId(6)));
            var door = CyveVik.CyveVik.GetWallHoles(data, DataDir, new List<ClassDefinitions.Subgroup> { CyveVikTests.Beam("L24", 120, 240, 1200) }, (Wall)doc.GetElement(new ElementId(6))).First();
            CyveVik.CyveVik.Addbeam(data, DataDir, Path.Combine(DataDir, "Beams"), door);
            return data;
        }

        /// <summary>
        /// Wall A's block volume is 13.2 m² × 0.24 m = 3.168 m³. Wall B's is 7.72 × 0.12 = 0.9264,
        /// shown as 0.926. The wool area equals wall A's 13.2 m².
        /// </summary>
        static readonly object[][] Expected =
        {
            new object[] { "Ściany", "Powierzchnia [m²]", "Objętość bloczków [m³]" },
            new object[] { "Brick+Wool_100", 13.2, 3.168 },
            new object[] { "Block 120", 7.72, 0.926 },
            new object[] { "Nadproża", "Liczba [szt.]", "Długość [m]" },
            new object[] { "L24", 1, 1.2 },
            new object[] { "Izolacja", "Grubość [mm]", "Powierzchnia [m²]" },
            new object[] { "Wool", 100, 13.2 },
        };

        /// <summary>
        /// Builds the model, gathers the three row sets once, and writes them either to Excel from
        /// the template or to PDF, into a new temporary file whose path is returned.
        /// </summary>
        static string Write(bool xls)
        {
            var data = Landarex();
            string path = Path.GetTempFileName();
            ArrayList walls = RaportClass.RaportWalls(data);
            var beams = RaportClass.RaportBeams(data);
            var insulation = RaportClass.RaportInsulation(data);
            if (xls)
                RaportClass.ExcellRaport(walls, beams, insulation, Path.Combine(DataDir, "slbt_qt_template.xlsx"), path);
            else
                RaportClass.PDFRaport(walls, beams, insulation, DataDir, path);
            return path;
        }

        [Fact]
        public void ExcelReportFillsEachSectionUnderItsTemplateHeading()
        {
            using (var package = new ExcelPackage(new FileInfo(Write(true))))
            {
                var sheet = package.Workbook.Worksheets[1];
                // Takes the first eight rows of three columns as invariant-culture text, so 13.2
                // reads the same as the expected value.
                var cells = Enumerable.Range(1, 8).Select(r => Enumerable.Range(1, 3).Select(c => System.Convert.ToString(sheet.Cells[r, c].Value, System.Globalization.CultureInfo.InvariantCulture)));
                // Row 8 is blank, so nothing is written past the insulation row.
                Assert.Equal(Expected.Select(row => row.Select(v => System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))).Append(new[] { "", "", "" }), cells);
            }
        }

        [Fact]
        public void PdfReportListsTheSameRows()
        {
            using (var pdf = PdfDocument.Open(Write(false)))
            {
                // All words of all pages are joined by single spaces, so one contiguous string
                // checks both order and content.
                string text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                Assert.StartsWith("Zestawienie LANDAREX", text);
                Assert.Contains(string.Join(" ", Expected.SelectMany(r => r).Select(v => System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))), text);
            }
        }

        [Fact]
        public void WithoutLandarexElementsThereAreNoWallOrLintelRows()
        {
            var data = CyveVikTests.Open();
            // With none present, walls and lintels give null, but insulation gives an empty list.
            Assert.Null(RaportClass.RaportWalls(data));
            Assert.Null(RaportClass.RaportBeams(data));
            Assert.Empty(RaportClass.RaportInsulation(data));
        }
    }
}
