/*
 * Runs the Landarex browser as a modal dialog and carries out the action picked there. If the
 * shared database is empty, an updater dialog must install one first, and declining it cancels the
 * command. The current command data and selected walls go into fields before the dialog opens,
 * because the form's event handlers for hole lookup, hole selection and report generation read
 * them while it is showing. After an OK result, the form's result is dispatched to wall-type
 * creation, beam insertion or material loading, and each of these reports through EventLog.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ClassDefinitions;
using Landarex.Core;
using CyveVik;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Landarex.AddIn
{
    /// <summary>
    /// Command class for showing the Landarex tool browser.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ShowBrowserCommand : IExternalCommand
    {
        /// <summary>
        /// Executes the command to show the Landarex browser and perform various actions such as loading the database, inserting walls and beams, selecting holes, and generating reports.
        /// </summary>
        /// <param name="commandData">Data related to the external command.</param>
        /// <param name="message">A message to be displayed.</param>
        /// <param name="elements">A set of elements.</param>
        /// <returns>The result of the command execution.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var app = LandarexApplication.Instance;
            if (app.Database.IsEmpty())
            {
                // The update list is fetched on a pool thread, but the command blocks on Result
                // until it arrives, so the updater dialog receives the complete list.
                app.UpdateList = Task.Run(() => app.RetrieveUpdateList()).Result;
                UpdaterForm updaterForm = new();
                updaterForm.SetData(app.Database, app.UpdateList);

                if (updaterForm.ShowDialog() == DialogResult.OK)
                {
                    // Only an OK from the updater replaces the database; any other outcome ends
                    // the command before the main form is touched.
                    app.SetDatabase(updaterForm.InstalledDatabase);
                }
                else
                {
                    return Result.Cancelled;
                }
            }


            // These handlers are removed after the dialog closes, also when an action throws; any
            // new subscription needs a matching removal in the finally block below.
            app.ApplicationForm.DatabaseLoaded += DatabaseLoad;
            app.ApplicationForm.HoleSelected += HoleSelect;
            app.ApplicationForm.ReportPrompt += GenerateReport;

            try
            {
                #region Window input support

                // These fields must be set before ShowDialog below, since DatabaseLoad, HoleSelect
                // and GenerateReport read them while the dialog is open.
                this.commandData = commandData;
                this.selection = commandData.Application.ActiveUIDocument.Selection;

                if (selection != null)
                {
                    // Selected elements of other kinds are dropped, so a selection with no walls
                    // gives an empty list, and SetWallType then creates a single type with no host
                    // wall.
                    selectedWalls = selection
                        .GetElementIds()
                        .Select(x => commandData.Application.ActiveUIDocument.Document.GetElement(x))
                        .OfType<Wall>()
                        .ToList();

                    if(selectedWalls.Count > 0)
                    {
                        var wallMaterialGuid = new Guid("0a1819c5-904b-4cf4-9c26-0ab4af442390");
                        // Only the first selected wall's type is used for the prefilled material,
                        // even when several walls are selected.
                        var wallMaterialParam = selectedWalls[0].WallType.get_Parameter(wallMaterialGuid);

                        if(wallMaterialParam != null)
                        {
                            var id = wallMaterialParam.AsElementId();
                            // -1 is the integer value of Revit's invalid element id, which means
                            // the parameter holds no element, and then the form's material is left
                            // unset.
                            if (id.IntegerValue != -1)
                            {
                                app.ApplicationForm.SetFormData("material", commandData.Application.ActiveUIDocument.Document.GetElement(id).Name);
                            }
                        }
                    }
                }

                #endregion


                // Load database and show form
                app.ApplicationForm.LoadDatabase(app.Database);

                // Any result other than OK skips the dispatch, and the command still returns
                // Succeeded.
                if (app.ApplicationForm.ShowDialog() == DialogResult.OK)
                {
                    switch (app.ApplicationForm.FormResult)
                    {
                        case LandarexFormResult.Cancelled:
                            break;
                        case LandarexFormResult.InsertWall:
                            DbNode blockType = app.ApplicationForm.GetFormData<DbNode>("block");
                            // With no insulation chosen, an empty DbNode is used, so
                            // insulationType.Name can still be read in SetWallType.
                            DbNode insulationType = app.ApplicationForm.GetFormData<DbNode>("insulation") ?? new();
                            double insulationThickness = app.ApplicationForm.GetFormData<double>("thickness");

                            SetWallType(commandData, blockType, insulationType, insulationThickness);
                            break;
                        case LandarexFormResult.InsertBeams:

                            //Multiple Beams
                            List<HoleType> holes = app.ApplicationForm.GetFormData<List<HoleType>>("holes");

                            // The chosen beams subtree is flattened to its leaf nodes, and
                            // InsertBeams searches only these leaves for each hole's RFA path.
                            List<DbNode> beams = DbNode.FindLeafs(app.ApplicationForm.GetFormData<DbNode>("beams"));
                        
                            InsertBeams(commandData, holes, beams);

                            break;
                        case LandarexFormResult.LoadMaterial:
                            DbNode block = app.ApplicationForm.GetFormData<DbNode>("block");

                            // LoadMaterial reports success as a bool; both outcomes are logged at
                            // Info level, and neither one makes the command fail.
                            if (CyveVik.CyveVik.LoadMaterial(commandData, block.Name, LandarexApplication.DataDirectory))
                            {
                                EventLog.Message(string.Format("Material {0} loaded", block.Name), MessageType.Info);
                            }
                            else
                            {
                                EventLog.Message(string.Format("Material {0} not loaded", block.Name), MessageType.Info);
                            }

                            break;
                        default:
                            break;
                    }
                }
            }
            finally
            {
                app.ApplicationForm.DatabaseLoaded -= DatabaseLoad;
                app.ApplicationForm.HoleSelected -= HoleSelect;
                app.ApplicationForm.ReportPrompt -= GenerateReport;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Retrieves a collection of HoleType objects based on the provided ExternalCommandData and DbNode.
        /// </summary>
        /// <param name="commandData">The ExternalCommandData containing the necessary information for retrieving holes.</param>
        /// <param name="beams">The DbNode representing the beams.</param>
        /// <returns>A collection of HoleType objects.</returns>
        public IEnumerable<HoleType> GetHoles(ExternalCommandData commandData, DbNode beams)
        {
            // Returns null after logging an error when no beams node is chosen. Otherwise each
            // leaf beam is cast to a Subgroup, and every stored wall is queried for holes with
            // that same list. The holes are joined in wall order, so the result is empty when no
            // walls were selected. DatabaseLoad stores this result as the form's "holes" data,
            // which InsertBeams later receives.
            if (beams != null)
            {
                List<DbNode> beamsData = beams.FindLeafs();
                List<Subgroup> selectedBeams = new List<Subgroup>();

                foreach (DbNode item in beamsData)
                {
                    selectedBeams.Add(item.Cast());
                }

                List<HoleType> holes = new List<HoleType>();

                foreach (Wall w in selectedWalls)
                {
                    holes.AddRange(CyveVik.CyveVik.GetWallHoles(commandData, LandarexApplication.DataDirectory, selectedBeams, w));
                }

                return holes;
            }
            else
            {
                EventLog.Message("Beams not found!", MessageType.Error);
                return default;
            }
        }

        /// <summary>
        /// Sets the wall type based on the selected wall and other parameters.
        /// </summary>
        /// <param name="commandData">The ExternalCommandData instance.</param>
        /// <param name="blockType">The block type.</param>
        /// <param name="insulationType">The insulation type.</param>
        /// <param name="insulationThickness">The insulation thickness.</param>
        private void SetWallType(ExternalCommandData commandData, DbNode blockType, DbNode insulationType, double insulationThickness)
        {
            EventLog.Message("Inserting wall...", MessageType.Info);

            string dataDirectory = LandarexApplication.DataDirectory;

            // The block's parameters are converted once and shared by every wall type created
            // below.
            ArrayList paramsData = blockType.CastParamsToArray();

            if (selectedWalls != null && selectedWalls.Count > 0)
            {
                EventLog.Message("Selected walls: " + selectedWalls.Count.ToString(), MessageType.Info);

                foreach (Wall wall in selectedWalls)
                {
                    try
                    {
                        // The thickness is multiplied by 1000 and rounded up, so 0.1234 becomes
                        // 123.4 and then 124. Each wall has its own try block, so a failure is
                        // logged and the remaining walls are still processed.
                        WallType newWallType = CyveVik.CyveVik.NewWallType(commandData, dataDirectory, blockType.Name, paramsData, insulationType.Name, (int)Math.Ceiling(insulationThickness * 1000), wall);

                        EventLog.Message(wall.Name + " => New Wall type:" + newWallType.Name, MessageType.Info);

                    }
                    catch (Exception ex)
                    {
                        EventLog.Message(ex.Message, MessageType.Error);
                    }
                }
            }
            else
            {
                try
                {
                    // Without selected walls, one type is created and null is passed in place of a
                    // host wall.
                    WallType newWallType = CyveVik.CyveVik.NewWallType(commandData, dataDirectory, blockType.Name, paramsData, insulationType.Name, (int)Math.Ceiling(insulationThickness * 1000), null);
                    EventLog.Message("New Wall type:" + newWallType.Name, MessageType.Info);
                }
                catch (Exception ex)
                {
                    EventLog.Message(ex.Message, MessageType.Error);
                }
            }


        }

        /// <summary>
        /// Inserts beams into Revit.
        /// </summary>
        /// <param name="commandData">The ExternalCommandData containing the Revit document and active view.</param>
        /// <param name="holes">The list of HoleType objects representing the holes to insert the beams into.</param>
        /// <param name="beamData">The list of DbNode objects representing the beam data.</param>
        private void InsertBeams(ExternalCommandData commandData, List<HoleType> holes, List<DbNode> beamData)
        {
            foreach (var hole in holes)
            {
                // Holes with no beam assigned are skipped without a log entry.
                if (hole.SelectedBeams != null)
                {
                    string rfaPath = string.Empty;

                    try
                    {
                        // Takes the first leaf whose name matches any of the hole's selected
                        // beams, then the first of its parameters tagged "-rfa". Its directory
                        // part under FilesDirectory gets a trailing backslash, so "beams\B1.rfa"
                        // gives FilesDirectory\beams\. A missing match or tag throws into the
                        // catch, and rfaPath then stays empty.
                        string relativePath = beamData.Where(node => hole.SelectedBeams.beams.Any(h => h.Name == node.Name)).FirstOrDefault().Parameters.Find(pp => pp.Taglist.ContainsKey("-rfa")).Value;
                        rfaPath = Path.GetDirectoryName(LandarexApplication.FilesDirectory + "\\" + relativePath) + "\\";
                    }
                    catch
                    {
                        EventLog.Message("RFA for selected beam not found.", MessageType.Error);
                    }

                    try
                    {
                        EventLog.Message(string.Format("Adding beam => Hole index: {0}; Beam type: {1}", hole.Index, hole.SelectedBeams.Name), MessageType.Info);
                        // Each hole is added in its own try block, so a failing hole is logged
                        // with its exception and the rest continue.
                        CyveVik.CyveVik.Addbeam(commandData, LandarexApplication.DataDirectory, rfaPath, hole);
                    }
                    catch (Exception ex)
                    {
                        EventLog.Message(ex.Message, MessageType.Error, ex);
                    }
                }
            }
        }

        /// <summary>
        /// These are set by Execute and read by the form event handlers while the dialog is open.
        /// </summary>
        Selection selection;
        IList<Wall> selectedWalls;
        ExternalCommandData commandData;

        private void DatabaseLoad(object sender, EventArgs e)
        {
            var app = LandarexApplication.Instance;
            // Recomputes holes from the form's current "beams" choice and the stored walls, then
            // pushes them back as "holes" form data; a null from GetHoles is passed on as it is.
            app.ApplicationForm.SetFormData("holes", GetHoles(commandData, app.ApplicationForm.GetFormData<DbNode>("beams")));
        }
        private void HoleSelect(object sender, HoleSelectedEventArgs e)
        {
            // Passes the hole carried by the event to SelectHole, together with the command data
            // stored by Execute.
            CyveVik.CyveVik.SelectHole(commandData, e.Hole);
        }


        private void GenerateReport(object sender, EventArgs e)
        {
            LandarexForm form = LandarexApplication.Instance.ApplicationForm;
            string reportPath = form.GetFormData<string>("report");

            // The stored "repformat" integer is cast directly to RaportType, so the form's values
            // must match that enum's underlying numbers.
            CyveVik.CyveVik.RaportType reportFormat = (CyveVik.CyveVik.RaportType)form.GetFormData<int>("repformat");

            // No report is written when the form gives an empty or null path.
            if (!string.IsNullOrEmpty(reportPath))
            {
                CyveVik.CyveVik.LandarexRaport(commandData, reportFormat, reportPath, LandarexApplication.DataDirectory);
            }

        }
    }
}
