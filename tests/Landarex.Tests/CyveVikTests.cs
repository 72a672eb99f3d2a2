/*
 * Opens a Revit document from a tab-separated model text, either the sample model in the output
 * folder or one a test writes inline, and wraps it as ExternalCommandData. It then runs CyveVik's
 * static jobs on it: building and assigning wall types, copying template materials, listing
 * openings with the lintel sets that fit, selecting a hole, placing lintels and recording them,
 * converting display units and handling transaction failures. Each test reads the resulting
 * elements, layers and parameters back through the ordinary Revit API. Inline model lines give an
 * element kind, an integer id and its fields, and Get looks elements up by those ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClassDefinitions;
using CyveVik;
using Xunit;

namespace Landarex.Tests
{
    /// <summary>CyveVik's jobs on stand-in documents: the sample model (stubs/sample) and the add-in's Data files.</summary>
    public class CyveVikTests
    {
        static readonly string Out = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Data is handed to the jobs as their data folder, and its Beams subfolder goes to
        /// Addbeam.
        /// </summary>
        static readonly string DataDir = Path.Combine(Out, "Data");
        static readonly string BeamsDir = Path.Combine(DataDir, "Beams");
        /// <summary>
        /// Shared-parameter GUIDs that the jobs write and the tests read with get_Parameter(Guid);
        /// each constant's name says which value it holds.
        /// </summary>
        const string Thickness = "4b014338-15da-4e69-8a30-d7a9552a660f", Material = "0a1819c5-904b-4cf4-9c26-0ab4af442390",
            Lambda = "6a995efd-270f-42d4-b5ad-fb91b9c3a6dc", FaceArea = "5d0c3a8e-2f47-4b9b-9c61-7e0a1d2b3c4f",
            Product = "8a714645-bbd0-40d2-adb1-376fbc530c4b", BeamWidth = "0e396cee-1887-4ffe-b5bc-988eadf210ce",
            BeamsM2 = "aba12b2d-6f76-4663-abf3-8abefa745f51";

        /// <summary>
        /// Without text the sample model is opened; with text, the text is first written to a
        /// temporary file, so a test can build a small model of its own.
        /// </summary>
        internal static ExternalCommandData Open(string modelText = null)
        {
            string path = Path.Combine(Out, "sample.model");
            if (modelText != null)
            {
                path = Path.GetTempFileName();
                File.WriteAllText(path, modelText);
            }
            var doc = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
            // The document is wrapped in UIDocument, UIApplication and ExternalCommandData, the
            // chain a command receives, since every job takes command data.
            return new ExternalCommandData(new UIApplication(new UIDocument(doc)));
        }

        static Document Doc(ExternalCommandData data) => data.Application.ActiveUIDocument.Document;
        /// <summary>
        /// Casts the element with the given integer id; asking for the wrong type throws
        /// InvalidCastException.
        /// </summary>
        static T Get<T>(ExternalCommandData data, int id) where T : Element => (T)Doc(data).GetElement(new ElementId(id));
        static Param P(string guid, string value, int group = 1) => new Param { ParameterId = new Guid(guid), Value = value, RevitGroupId = group };
        /// <summary>
        /// Internal lengths are in feet, at 304.8 mm per foot; rounding to three places lets
        /// comparisons with whole millimetres hold despite floating-point error.
        /// </summary>
        static double Mm(double feet) => Math.Round(feet * 304.8, 3);

        /// <summary>
        /// A lintel entry with tagged width, height and length in millimetres, plus the BeamWidth
        /// shared parameter in Revit group 901.
        /// </summary>
        internal static Subgroup Beam(string name, int width, int height, int length) => new Subgroup
        {
            Name = name,
            Parameters =
            {
                new Param { Name = "Szerokość -width", Value = width.ToString() },
                new Param { Name = "Wysokość -height", Value = height.ToString() },
                new Param { Name = "Długość -length", Value = length.ToString() },
                P(BeamWidth, width.ToString(), 901),
            }
        };

        /// <summary>
        /// L24 carries a -beam tag in its name and a length of 1200 mm; U36 is listed with length
        /// 0.
        /// </summary>
        static readonly List<Subgroup> Beams = new List<Subgroup> { Beam("L24 -beam", 120, 240, 1200), Beam("U36", 360, 360, 0) };

        [Fact]
        public void NewWallTypeMakesTheTypeBindsAndWritesItsParametersAndRetypesTheWall()
        {
            var data = Open();
            var wall = Get<Wall>(data, 5);
            // The mm list, unit 189 (stored as typed) and a display unit (m²) each convert the value their own way.
            var block = new ArrayList { P(Thickness, "240"), P(Material, "material landarex"), P(Lambda, "0.5"), P(FaceArea, "2"), P(Product, "Brick") };

            // Arguments are the block parameters, the insulation material name, its thickness of
            // 100 mm, and the wall to retype.
            WallType type = CyveVik.CyveVik.NewWallType(data, DataDir, "Brick", block, "Wool", 100, wall);

            // The type name joins the block name, insulation name and thickness: Brick, +, Wool,
            // _, 100.
            Assert.Equal("Brick+Wool_100", type.Name);
            Assert.Same(type, wall.WallType);
            var layers = type.GetCompoundStructure().GetLayers();
            // Exterior first: 100 mm of insulation, then the block at the 240 mm taken from its
            // Thickness parameter.
            Assert.Equal(new[] { 100.0, 240.0 }, layers.Select(l => Mm(l.Width)));
            Assert.Equal(new[] { "Wool", "material landarex" }, layers.Select(l => Doc(data).GetElement(l.MaterialId).Name));
            Assert.Equal(new[] { MaterialFunctionAssignment.Insulation, MaterialFunctionAssignment.Structure }, layers.Select(l => l.Function).ToArray());
            // Layers run from the exterior face: the insulation is the exterior shell, the block the core.
            var structure = type.GetCompoundStructure();
            Assert.Equal((1, 0), (structure.GetNumberOfShellLayers(ShellLayerType.Exterior), structure.GetNumberOfShellLayers(ShellLayerType.Interior)));
            // Thickness is stored in feet and reads back 240 through Mm. Lambda is stored as
            // given. FaceArea of 2 m² is stored as 2 / 0.09290304 ≈ 21.53 square feet.
            Assert.Equal(240, Mm(type.get_Parameter(new Guid(Thickness)).AsDouble()));
            Assert.Equal(0.5, type.get_Parameter(new Guid(Lambda)).AsDouble());
            Assert.Equal(2 / 0.09290304, type.get_Parameter(new Guid(FaceArea)).AsDouble(), 9);
            // The Material parameter holds the material's element id, not its name.
            Assert.Equal("material landarex", Doc(data).GetElement(type.get_Parameter(new Guid(Material)).AsElementId()).Name);
            Assert.Equal("Brick", type.get_Parameter(new Guid(Product)).AsString());
            // The wall itself receives the BeamsM2 parameter that Addbeam later writes to.
            Assert.NotNull(wall.get_Parameter(new Guid(BeamsM2)));

            // The same name again reuses the type for the other wall.
            var other = Get<Wall>(data, 6);
            // The same block, insulation and thickness give the same name, so the existing type is
            // assigned rather than duplicated.
            Assert.Same(type, CyveVik.CyveVik.NewWallType(data, DataDir, "Brick", block, "Wool", 100, other));
            Assert.Same(type, other.WallType);
        }

        [Fact]
        public void NewWallTypeWithoutAWallDuplicatesTheTemplatesWall1()
        {
            var data = Open();
            // With no wall and an empty insulation name, the type is named after the block alone
            // and has one layer.
            WallType type = CyveVik.CyveVik.NewWallType(data, DataDir, "Brick", new ArrayList { P(Thickness, "300") }, "", 100);

            Assert.Equal("Brick", type.Name);
            // A wall type called Wall 1 is present after the call.
            Assert.Contains(new FilteredElementCollector(Doc(data)).OfClass(typeof(WallType)), e => e.Name == "Wall 1");
            Assert.Equal(new[] { 300.0 }, type.GetCompoundStructure().GetLayers().Select(l => Mm(l.Width)));
        }

        [Fact]
        public void NewWallTypeWithTextForAWholeNumberLeavesTheModelUnchanged()
        {
            // The appended binding line makes Product an integer type parameter of walls, so the
            // text many cannot be written to it.
            var data = Open(File.ReadAllText(Path.Combine(Out, "sample.model")) + "binding\ttype\tOST_Walls\t" + Product + "\tSLBT_Count\tINTEGER\n");
            Assert.Throws<FormatException>(() => CyveVik.CyveVik.NewWallType(data, DataDir, "Brick", new ArrayList { P(Product, "many") }, "Wool", 100, Get<Wall>(data, 5)));
            // Neither a new type nor a changed wall survives the exception; the work is undone as
            // a whole.
            Assert.DoesNotContain(new FilteredElementCollector(Doc(data)).OfClass(typeof(WallType)), e => e.Name.StartsWith("Brick+"));
            Assert.Equal("Brick 240", Get<Wall>(data, 5).WallType.Name);
        }

        [Fact]
        public void LoadMaterialCopiesOnlyAnAbsentTemplateMaterial()
        {
            var data = Open();
            // Returns true once EPS is copied in; a second call finds it and returns false, and
            // Concrete returns false as well.
            Assert.True(CyveVik.CyveVik.LoadMaterial(data, "EPS", DataDir));
            Assert.False(CyveVik.CyveVik.LoadMaterial(data, "EPS", DataDir));
            Assert.False(CyveVik.CyveVik.LoadMaterial(data, "Concrete", DataDir));
            // Only one EPS material exists after both calls.
            Assert.Single(new FilteredElementCollector(Doc(data)).OfClass(typeof(Autodesk.Revit.DB.Material)), e => e.Name == "EPS");
        }

        [Fact]
        public void GetWallHolesListsDoorsWindowsAndOpeningsWithTheirLintelSets()
        {
            var data = Open();
            // GetWallHoles is called below without a wall, and the holes it returns are wall 5's,
            // taken from this selection.
            data.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(5) });

            // Wall A, 240 mm: two 1200 mm windows. Two 120 mm L24 side by side are too short;
            // the U set is cut to the opening plus two bearings.
            var a = CyveVik.CyveVik.GetWallHoles(data, DataDir, Beams).ToList();
            // Index numbers the holes from 1, in the order they are returned.
            Assert.Equal(new[] { 11, 12 }, a.Select(h => h.HoleInstance.Id.IntegerValue));
            Assert.Equal(new[] { 1, 2 }, a.Select(h => h.Index));
            // Each window reports a width of 1200 mm, a wall thickness of 240 mm and U36 as the
            // chosen set.
            Assert.All(a, h => Assert.Equal((1200, 240, 140.0, "U36"), (h.W, h.Th, h.U_lenght, h.SelectedBeams.Name)));

            // Wall B, 120 mm: the door, then the opening; the shorter set first.
            var b = CyveVik.CyveVik.GetWallHoles(data, DataDir, Beams, Get<Wall>(data, 6)).ToList();
            Assert.Equal(new[] { 13, 14 }, b.Select(h => h.HoleInstance.Id.IntegerValue));
            // Doors and windows come back as FamilyInstanceHole, and wall openings as
            // RectangularOpeninghole.
            Assert.IsType<FamilyInstanceHole>(b[0].HoleInstance);
            Assert.IsType<RectangularOpeninghole>(b[1].HoleInstance);
            Assert.Equal((900, 120), (b[0].W, b[0].Th));
            // Both sets are offered for the 900 mm door.
            Assert.Equal(new[] { "U36", "L24" }, b[0].PossibleBeams.Select(s => s.Name));
            Assert.Equal(800, b[1].W);
        }

        [Fact]
        public void TheSetCountsTheLintelsAcrossTheWall()
        {
            // A 365 mm wall 6000 mm long, with one opening 800 mm wide and 2000 mm high.
            var data = Open("level\t1\tL\nmaterial\t2\tBrick\nwalltype\t3\tBrick 365\tExterior\t0\t0\t365:Structure:2\n"
                + "wall\t4\tW\t3\t1\t0,0\t6000,0\t2800\nopening\t5\t4\t2000,0,0\t2800,0,2000\n");
            var set = CyveVik.CyveVik.GetWallHoles(data, DataDir, new List<Subgroup> { Beam("L12", 120, 240, 1200) }, Get<Wall>(data, 4)).Single().SelectedBeams;
            // Three 120 mm lintels span the 365 mm wall, and the set name joins them with +.
            Assert.Equal("L12+L12+L12", set.Name);
            // X sums the widths, 3 × 120 = 360 mm, while Y and Z stay the single lintel's 1200 mm
            // length and 240 mm height.
            Assert.Equal((360.0, 1200.0, 240.0), (Mm(set.Dimensions.X), Mm(set.Dimensions.Y), Mm(set.Dimensions.Z)));
        }

        [Fact]
        public void HoleStatusTellsWhetherASetFitsAndHasRoom()
        {
            // One L24 of 1200 mm: it needs an opening of at most 1000 mm and 100 mm of wall each side, clear of other openings.
            var data = Open("level\t1\tL\nmaterial\t2\tBrick\nwalltype\t3\tBrick 240\tExterior\t0\t0\t240:Structure:2\n"
                + "wall\t4\tW\t3\t1\t0,0\t6000,0\t2800\n"
                + "opening\t5\t4\t100,0,0\t900,0,2000\n"       // 100 mm from the wall's end
                + "opening\t6\t4\t2000,0,0\t2800,0,2000\n"     // room on both sides
                + "opening\t7\t4\t3500,0,0\t5000,0,2000\n"     // too wide
                + "opening\t8\t4\t5500,0,0\t5500,0,2000\n");  // no width
            // One hole per opening, in the order of the model text.
            var holes = CyveVik.CyveVik.GetWallHoles(data, DataDir, new List<Subgroup> { Beams[0] }, Get<Wall>(data, 4)).ToList();
            // Opening 5 runs 100–900 mm, so a 1200 mm lintel centred at 500 would start at −100,
            // past the wall's end. Opening 6 at 2000–2800 needs 1800–3000, which is clear of
            // opening 7 at 3500. Opening 7 is 1500 mm wide, and opening 8 has zero width.
            Assert.Equal(new[] { HoleType.Status.NoSpaceForBeam, HoleType.Status.Ok, HoleType.Status.NoSuitableBeamFound, HoleType.Status.Undetermined },
                holes.Select(h => h.HoleStatus).ToArray());
            // Only the Ok hole keeps a possible set; opening 5 is narrow enough, but with no room
            // the set is not offered.
            Assert.Equal(new[] { 0, 1, 0, 0 }, holes.Select(h => h.PossibleBeams.Count));
            Assert.Null(holes[0].SelectedBeams);
        }

        [Fact]
        public void SelectHoleSelectsTheOpening()
        {
            var data = Open();
            var hole = CyveVik.CyveVik.GetWallHoles(data, DataDir, Beams, Get<Wall>(data, 6)).Last();
            // Replaces the current selection with the hole's element, opening 14, which is last on
            // wall 6.
            CyveVik.CyveVik.SelectHole(data, hole);
            Assert.Equal(new[] { 14 }, data.Application.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue));
        }

        [Theory]
        [InlineData(0, "L24-{0}", "L24-{0}")]      // door: its own record, and a copy on the wall
        [InlineData(1, "", "^14;L24-{0}")]         // opening: an entry on the wall, after the empty record's one
        public void AddbeamPlacesTheSetOverTheOpeningAndASecondAddbeamReplacesIt(int index, string onHole, string onWall)
        {
            var data = Open();
            var wall = Get<Wall>(data, 6);
            // Reads the holes again from the document on each call, so the second pass sees the
            // lintel placed by the first.
            HoleType Hole() => CyveVik.CyveVik.GetWallHoles(data, DataDir, Beams, wall).ElementAt(index);
            var hole = Hole();
            // Picks the L24 set by name from the possible sets.
            hole.SelectedBeams = hole.PossibleBeams.Single(s => s.Name == "L24");

            CyveVik.CyveVik.Addbeam(data, DataDir, BeamsDir, hole);
            // Exactly one framing instance exists after the first Addbeam.
            var first = new FilteredElementCollector(Doc(data)).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.Equal("L24", first.Symbol.Name);
            // The lintel's own SLBT_BeamType holds its type name.
            Assert.Equal("L24", first.LookupParameter("SLBT_BeamType").AsString());
            Assert.NotNull(first.Symbol.get_Parameter(new Guid(BeamWidth)));
            // Centred over the opening along the wall, on its top plus the lintel's height, 1200 mm long.
            var curve = ((LocationCurve)first.Location).Curve;
            double centre = Mm(hole.HoleInstance.LocationPoint.Y), top = Mm(hole.HoleInstance.Dimensions().Z) + 240;
            // Half the 1200 mm length, 600 mm, lies either side of the opening's centre along Y,
            // at X = 6000 mm.
            Assert.Equal(new[] { (6000.0, centre - 600, top), (6000.0, centre + 600, top) },
                new[] { 0, 1 }.Select(i => curve.GetEndPoint(i)).Select(p => (Mm(p.X), Mm(p.Y), Mm(p.Z))));
            // A door keeps a record on its own element; an opening has none, which reads as empty.
            Assert.Equal(string.Format(onHole, first.Id), hole.HoleInstance.Element.LookupParameter("SLBT_BeamType")?.AsString() ?? "");
            Assert.Equal(string.Format(onWall, first.Id), wall.LookupParameter("SLBT_BeamType").AsString());
            // 0.288 is 0.24 × 1.2, the one L24's height times its length in metres.
            Assert.Equal(0.288, double.Parse(wall.get_Parameter(new Guid(BeamsM2)).AsString()), 9);

            var again = Hole();
            // The new reading reports the placed lintel as the hole's current beam and its set as
            // the selected one.
            Assert.Equal(new[] { first.Id }, again.CurrentBeams);
            Assert.Equal("L24", again.SelectedBeams.Name);
            CyveVik.CyveVik.Addbeam(data, DataDir, BeamsDir, again);
            // There is still exactly one framing instance, with a new id, so the first lintel is
            // gone once the second is placed.
            var second = new FilteredElementCollector(Doc(data)).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).Single();
            Assert.NotEqual(first.Id, second.Id);
            // The wall record names only the new lintel, and the value stays 0.288 rather than
            // doubling.
            Assert.Equal(string.Format(onWall, second.Id), wall.LookupParameter("SLBT_BeamType").AsString());
            Assert.Equal(0.288, double.Parse(wall.get_Parameter(new Guid(BeamsM2)).AsString()), 9);
        }

        [Fact]
        public void AddbeamActivatesACurveBasedFamilyAndKeepsEachOpeningsRecord()
        {
            // The project has the L24 family, placed along a curve, and no instance of it: its type is not active.
            var data = Open("level\t1\tL\nmaterial\t2\tBrick\nwalltype\t3\tBrick 120\tInterior\t0\t0\t120:Structure:2\n"
                + "wall\t4\tW\t3\t1\t0,0\t6000,0\t2800\nfamily\t6\tL24\tOST_StructuralFraming\tCurveBased\nsymbol\t7\tL24\t6\t-\t-\n"
                + "opening\t5\t4\t1000,0,0\t1800,0,2000\nopening\t50\t4\t3000,0,0\t3800,0,2000\n");
            var wall = Get<Wall>(data, 4);
            foreach (int index in new[] { 1, 0 })   // opening 50, then opening 5, whose id begins 50's
            {
                var hole = CyveVik.CyveVik.GetWallHoles(data, DataDir, Beams, wall).ElementAt(index);
                hole.SelectedBeams = hole.PossibleBeams.Single(s => s.Name == "L24");
                CyveVik.CyveVik.Addbeam(data, DataDir, BeamsDir, hole);
            }

            // Instance ids are taken in collector order, first placed first, as the expected
            // record assumes.
            var ids = new FilteredElementCollector(Doc(data)).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).Select(e => e.Id).ToList();
            // Both entries are kept in placement order; writing opening 5's entry did not
            // overwrite 50's, even though 5 is a prefix of 50.
            Assert.Equal(string.Format("^50;L24-{0}^5;L24-{1}", ids[0], ids[1]), wall.LookupParameter("SLBT_BeamType").AsString());
        }

        [Theory]
        [InlineData(DisplayUnitType.DUT_MILLIMETERS, 304.8)]
        [InlineData(DisplayUnitType.DUT_CENTIMETERS, 30.48)]
        [InlineData((DisplayUnitType)189, 1.0)]
        public void ImperialDutRatioGivesDisplayUnitsPerFoot(DisplayUnitType unit, double ratio)
        {
            // Display units per foot: 304.8 mm, 30.48 cm, and 1.0 for unit 189, whose values pass
            // through unchanged.
            Assert.Equal(ratio, CyveVik.CyveVik.ImperialDutRatio(unit));
        }

        /// <summary>
        /// A plain warning is dismissed and the transaction commits. The column-inside-wall warning
        /// is resolved by deleting the element it names, door 13, and the transaction commits. An
        /// error rolls back, and the door stays.
        /// </summary>
        [Theory]
        [InlineData(FailureSeverity.Warning, false, FailureProcessingResult.Continue, true, true)]           // dismissed
        [InlineData(FailureSeverity.Warning, true, FailureProcessingResult.ProceedWithCommit, false, true)]  // resolved by deleting
        [InlineData(FailureSeverity.Error, false, FailureProcessingResult.ProceedWithRollBack, true, false)]
        public void FailureHandlerDismissesResolvesOrRollsBack(FailureSeverity severity, bool columnInsideWall, FailureProcessingResult result, bool doorKept, bool committed)
        {
            var data = Open();
            var doc = Doc(data);
            // The handler is wrapped in Recorder so the result it returns can be checked.
            var handler = new CyveVik.CyveVik.FailureHandler();
            var recorder = new Recorder(handler);
            using (var transaction = new Transaction(doc))
            {
                transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(recorder));
                transaction.Start("test");
                // A freshly placed instance shows afterwards whether the transaction committed or
                // rolled back.
                var placed = doc.Create.NewFamilyInstance(XYZ.Zero, Get<FamilyInstance>(data, 13).Symbol, null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                var id = columnInsideWall ? BuiltInFailures.ColumnInsideWallFailures.ColumnInsideWall : new FailureDefinitionId(Guid.NewGuid());
                // The failure names door 13, the element the column-inside-wall resolution
                // deletes.
                doc.PostFailure(new FailureMessageAccessor(id, severity, "failure", new List<ElementId> { new ElementId(13) }));
                transaction.Commit();
                Assert.Equal(result, recorder.Result);
                Assert.Equal(committed, doc.GetElement(placed.Id) != null);
            }
            Assert.Equal(doorKept, doc.GetElement(new ElementId(13)) != null);
            // The handler keeps the failure's text and its severity as a string.
            Assert.Equal(("failure", severity.ToString()), (handler.ErrorMessage, handler.ErrorSeverity));
        }

        /// <summary>
        /// Passes each call to the wrapped preprocessor and keeps the result it returned.
        /// </summary>
        class Recorder : IFailuresPreprocessor
        {
            readonly IFailuresPreprocessor inner;
            public FailureProcessingResult Result;
            public Recorder(IFailuresPreprocessor inner) { this.inner = inner; }
            public FailureProcessingResult PreprocessFailures(FailuresAccessor accessor) => Result = inner.PreprocessFailures(accessor);
        }
    }
}
