using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ClassDefinitions;
using CyveVik;
using Landarex.AddIn;
using Xunit;

namespace Landarex.Tests
{
    /// <summary>The add-in (002): the lintel grid, the installed database, and the command driven through its forms.</summary>
    public class AddInTests
    {
        static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        static (BeamItemsView, DataGridView, List<HoleType>) Grid()
        {
            var data = CyveVikTests.Open();
            var beams = new List<Subgroup> { CyveVikTests.Beam("L24", 120, 240, 1200), CyveVikTests.Beam("U36", 360, 360, 0) };
            var holes = CyveVik.CyveVik.GetWallHoles(data, "", beams, (Autodesk.Revit.DB.Wall)data.Application.ActiveUIDocument.Document.GetElement(new Autodesk.Revit.DB.ElementId(6))).ToList();
            var view = new BeamItemsView { Holes = holes };
            return (view, Find<DataGridView>(view, "dataGridView"), holes);
        }

        [Fact]
        public void HolesGiveOneRowPerOpeningWithAComboOnlyWhereASetFits()
        {
            var (_, grid, holes) = Grid();
            Assert.Equal(holes, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Tag));
            Assert.Equal(holes.Select(h => (object)h.Index), grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
            Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(((HoleType)r.Tag).HoleStatus == HoleType.Status.Ok, r.Cells[3] is DataGridViewComboBoxCell));
        }

        [Fact]
        public void InsertWritesTheChosenSetsBackAndAnEmptyComboThrows()
        {
            var (view, grid, holes) = Grid();
            grid.Rows[0].Cells[3].Value = "L24";
            view.Insert();
            Assert.Equal("L24", holes[0].SelectedBeams.Name);

            grid.Rows[0].Cells[3].Value = null;
            Assert.Equal("Fatal Error: Cannot find BeamTypeSet.", Assert.Throws<Exception>(() => view.Insert()).Message);
        }
    }
}
