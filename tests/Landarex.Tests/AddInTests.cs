using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClassDefinitions;
using CustomerData_DataInterface.EF_interface;
using CyveVik;
using Landarex.AddIn;
using Xunit;
using Form = System.Windows.Forms.Form;

namespace Landarex.Tests
{
    /// <summary>The add-in: the lintel grid, the installed database, and the command driven through its forms.</summary>
    public class AddInTests
    {
        /// <summary>
        /// Searches the whole control tree below parent by name; Single fails the test when the
        /// name is missing or found more than once, and the cast fails when the control has another
        /// type.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>
        /// Two beam sets, L24 and U36, for the holes of wall 6 in the sample model; the holes list
        /// is returned too, so tests can compare rows with the very objects the view was given.
        /// </summary>
        static (BeamItemsView, DataGridView, List<HoleType>) Grid()
        {
            var data = CyveVikTests.Open();
            var beams = new List<Subgroup> { CyveVikTests.Beam("L24", 120, 240, 1200), CyveVikTests.Beam("U36", 360, 360, 0) };
            var holes = CyveVik.CyveVik.GetWallHoles(data, "", beams, (Wall)data.Application.ActiveUIDocument.Document.GetElement(new ElementId(6))).ToList();
            var view = new BeamItemsView { Holes = holes };
            return (view, Find<DataGridView>(view, "dataGridView"), holes);
        }

        [Fact]
        public void HolesGiveOneRowPerOpeningWithAComboOnlyWhereASetFits()
        {
            var (_, grid, holes) = Grid();
            Assert.Equal(holes, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Tag));
            Assert.Equal(holes.Select(h => (object)h.Index), grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
            // Column 3 holds a combo cell exactly where the hole's status is Ok; any other status
            // gives a plain cell, and every row is checked both ways.
            Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(((HoleType)r.Tag).HoleStatus == HoleType.Status.Ok, r.Cells[3] is DataGridViewComboBoxCell));
        }

        [Fact]
        public void InsertWritesTheChosenSetsBackAndAnEmptyComboThrows()
        {
            var (view, grid, holes) = Grid();
            // Picking L24 in the first row's combo and calling Insert stores the matching set on
            // that hole's SelectedBeams.
            grid.Rows[0].Cells[3].Value = "L24";
            view.Insert();
            Assert.Equal("L24", holes[0].SelectedBeams.Name);

            // With the combo cleared, Insert finds no set for the row and throws a plain Exception
            // with exactly this message.
            grid.Rows[0].Cells[3].Value = null;
            Assert.Equal("Fatal Error: Cannot find BeamTypeSet.", Assert.Throws<Exception>(() => view.Insert()).Message);
        }
    
        /// <summary>The ribbon's icons, which OnStartup hands to WPF (not run here), come from the add-in's resources.</summary>
        [Fact]
        public void TheRibbonIconsAreInTheResources()
        {
            var resources = new System.Resources.ResourceManager("Landarex.AddIn.Properties.Resources", typeof(LandarexForm).Assembly);
            // icon16 must be 16 pixels wide and Ikona_2 32; a missing name gives null, and Width
            // then throws.
            Assert.Equal(new[] { 16, 32 }, new[] { "icon16", "Ikona_2" }.Select(n => ((System.Drawing.Bitmap)resources.GetObject(n)).Width));
        }

        [DbFact]
        public void TheInstalledDatabaseIsSavedAndLoadedAgain()
        {
            // The sample catalogue is saved to Database.json in the temporary folder the fixture
            // made current.
            using (new CatalogueDatabase())
            {
                string file = Path.Combine(Environment.CurrentDirectory, "Database.json");
                new LandarexDatabase(GetFromDB.AllCustomerData(CatalogueDatabase.Project)).Save(file);
                var loaded = LandarexDatabase.Load(file);
                // The -block group's leaves come back by name in catalogue order, and the last
                // -beams leaf still has its -h tag, so tags survive the round trip.
                Assert.Equal(new[] { "Bloczek 240", "Bloczek 365" }, DbNode.FindLeafs(loaded.FindGroup("-block")).Select(n => n.Name));
                Assert.True(DbNode.FindLeafs(loaded.FindGroup("-beams")).Last().Taglist.ContainsKey("-h"));
                // Loading a file that does not exist gives an empty database rather than throwing.
                Assert.True(LandarexDatabase.Load(file + ".missing").IsEmpty());
            }
        }
    }

    /// <summary>
    /// ShowBrowserCommand.Execute on the sample model with both walls selected, as the host runs it; the
    /// forms are driven by pressing their buttons once they show. The catalogue is the stand-in's sample.
    /// </summary>
    public sealed class ShowBrowserCommandTests : IDisposable
    {
        /// <summary>
        /// Initialised before data, so the fresh temporary folder is already current when the
        /// constructor body runs.
        /// </summary>
        readonly CatalogueDatabase database = new CatalogueDatabase();
        readonly ExternalCommandData data = CyveVikTests.Open();
        /// <summary>
        /// The Idle handler that Press last armed; it is kept so the handler can remove itself, and
        /// so Dispose can remove one still waiting for a form that never showed.
        /// </summary>
        EventHandler pending;

        public ShowBrowserCommandTests()
        {
            // The installed database and the log go to this test's folder; the lintel's picture is read from the current folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Environment.CurrentDirectory);
            Directory.CreateDirectory("Data/Beams");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data/Beams/L19-120.png"), "Data/Beams/L19-120.png");
            LandarexApplication.Close();
            // Walls 5 and 6 are selected, as a user would select them in the host before running
            // the command.
            data.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(5), new ElementId(6) });
        }

        public void Dispose()
        {
            // Application.Idle is static, so a handler left attached would go on clicking buttons
            // on the forms of later tests.
            Application.Idle -= this.pending;
            LandarexApplication.Close();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // Disposed last: this restores the old current folder and deletes the temporary one
            // with everything the test wrote.
            database.Dispose();
        }

        Document Doc => data.Application.ActiveUIDocument.Document;

        /// <summary>Presses each button ("name" or "name@tab") on the next form that shows.</summary>
        void Press(Form last, params string[] buttons)
        {
            // Idle fires whenever a message loop runs out of messages, including a modal dialog's
            // loop, so the handler keeps checking until a new visible form is up.
            this.pending = (s, e) =>
            {
                // This is the newest visible form other than last; passing the previous form as
                // last keeps a chained press from clicking the form still open beneath.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != last);
                if (form == null)
                {
                    // No new form yet: the handler stays attached and looks again at the next
                    // idle.
                    return;
                }
                // This must come before the recursive Press below, which overwrites this.pending;
                // in the other order this line would remove the new handler instead.
                Application.Idle -= this.pending;
                // Appending @0 gives tab 0 when none is named: "cancelButton" becomes
                // [cancelButton, 0] and "insertBeamsButton@1" becomes [insertBeamsButton, 1, 0].
                string[] button = (buttons[0] + "@0").Split('@');
                if (button[1] != "0")
                {
                    AddInTests.Find<TabControl>(form, "tabs").SelectedIndex = int.Parse(button[1]);
                }
                if (buttons.Length > 1)
                {
                    // The press for the next form is armed before this click, because the click
                    // may open that form and not return until it closes.
                    this.Press(form, buttons.Skip(1).ToArray());
                }
                AddInTests.Find<Button>(form, button[0]).PerformClick();
            };
            Application.Idle += this.pending;
        }

        Result Execute()
        {
            string message = "";
            return new ShowBrowserCommand().Execute(data, ref message, new ElementSet());
        }

        [DbTheory]
        [InlineData("installButton", Result.Succeeded)]
        [InlineData("cancelButton", Result.Cancelled)]
        public void FirstUseInstallsTheCatalogueThroughTheUpdaterOrEnds(string button, Result result)
        {
            // The first form gets the chosen install or cancel button, and the form after it gets
            // its cancel button.
            this.Press(null, button, "cancelButton");
            Assert.Equal(result, this.Execute());
            // A later run opens the saved database directly.
            LandarexApplication.Close();
            // A successful install leaves 3 roots in the reopened database; a cancelled one leaves
            // 0.
            Assert.Equal(result == Result.Succeeded ? 3 : 0, LandarexApplication.Instance.Database.Roots.Count);
        }

        /// <summary>The document afterwards: the walls' types, the lintels placed, whether the block's material is there.</summary>
        [DbTheory]
        [InlineData("cancelButton", "Brick 240,Brick 120|0|False")]
        [InlineData("insertWallButton", "Bloczek 240+Styropian EPS 031_110,Bloczek 240+Styropian EPS 031_110|0|True")]
        [InlineData("loadMaterialButton", "Brick 240,Brick 120|0|True")]
        [InlineData("insertBeamsButton@1", "Brick 240,Brick 120|6|False")]
        public void TheBrowsersButtonsChangeTheModel(string button, string model)
        {
            // Setting the database up front means the browser works on the full sample catalogue.
            LandarexApplication.Instance.SetDatabase(new LandarexDatabase(GetFromDB.AllCustomerData(CatalogueDatabase.Project)));
            this.Press(null, button);

            Assert.Equal(Result.Succeeded, this.Execute());
            string walls = string.Join(",", new FilteredElementCollector(Doc).OfClass(typeof(Wall)).Cast<Wall>().Select(w => w.WallType.Name));
            int lintels = new FilteredElementCollector(Doc).OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).Count();
            bool material = new FilteredElementCollector(Doc).OfClass(typeof(Material)).Any(m => m.Name == "Bloczek 240");
            // Everything is compared as one string, e.g. "Brick 240,Brick 120|6|False": wall type
            // names in collector order, the count of structural framing instances, and whether a
            // material named Bloczek 240 exists.
            Assert.Equal(model, $"{walls}|{lintels}|{material}");
        }

        [DbFact]
        public void ARunThatThrowsStillDetachesItsHandlersFromTheSharedForm()
        {
            // A catalogue without blocks: Wczytaj materiał has no block to load, and the command throws.
            var catalogue = GetFromDB.AllCustomerData(CatalogueDatabase.Project);
            // Removes every group whose name contains -block.
            catalogue.Groups.RemoveAll(g => g.Name.Contains("-block"));
            LandarexApplication.Instance.SetDatabase(new LandarexDatabase(catalogue));
            this.Press(null, "loadMaterialButton");

            // The exception leaves Execute uncaught, so the test can then check what the command
            // left on the form.
            Assert.Throws<NullReferenceException>(() => this.Execute());
            LandarexForm form = LandarexApplication.Instance.ApplicationForm;
            // Field-like events are backed by private fields of the same name; each must be null,
            // meaning no handler is left subscribed on the form the application keeps between
            // runs.
            Assert.All(new[] { "DatabaseLoaded", "HoleSelected", "ReportPrompt" },
                name => Assert.Null(typeof(LandarexForm).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)));
        }
    }
}
