/*
 * Creates and configures wall types and lintel beams in the active Revit document, and writes
 * quantity reports. NewWallType reuses a wall type by its composed name or duplicates a base type.
 * It then binds shared parameters through AddParameters, rebuilds the layers with
 * ModifyWallStructure and writes values from a Param list, which ImperialDutRatio converts from
 * display units to internal units. For lintels, GetWallHoles collects the door, window and opening
 * inserts of a wall, and Addbeam replaces the beams over one hole by calling Find,
 * SetPositionAndRotation and SetSLBT_BeamTypeParam for each beam. Template and family files come
 * from apppath or rfapath. Their contents are copied into the document inside a transaction the
 * caller has already started.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ClassDefinitions;
using CustomerData_DataInterface;
using RevitUtilitiesLib;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace CyveVik
{
    /// <summary>
    /// All members are static and work on the document reached through the ExternalCommandData or
    /// the elements passed in. The public methods that start their own Transaction expect that no
    /// other transaction is open on that document, because Revit refuses to start a second one.
    /// </summary>
    public static class CyveVik
    {
        /// <summary>
        /// Returns the wall type named familytypename, or familytypename plus the insulation suffix
        /// when insulationName is given. An existing type with that name is only assigned to
        /// selectedwall, and its parameters are left as they are. Otherwise a base type is
        /// duplicated under the new name, shared parameters are bound if needed, the layers are
        /// rebuilt and every matching Param value is written. Everything happens in one
        /// transaction. An exception before Commit leaves the document unchanged, because disposing
        /// a started, uncommitted transaction rolls it back.
        /// </summary>
        public static WallType NewWallType(ExternalCommandData commandDat, string apppath, string familytypename, ArrayList paramlist, string insulationName, double insulationThickness = 100, Wall selectedwall = null)
        {
            Document document = commandDat.Application.ActiveUIDocument.Document;
            UIApplication uiApplication = commandDat.Application;
            string typeName = familytypename;
            if (!string.IsNullOrEmpty(insulationName))
            {
                // For example, "W24", "wool" and 150 give "W24+wool_150". ToString follows the
                // current culture, so a thickness of 12.5 may appear as "12.5" or "12,5" in the
                // name.
                typeName = string.Concat(typeName, "+", insulationName, "_", insulationThickness.ToString());
            }
            // The lookup compares names exactly and case-sensitively across all wall types of the
            // active document, so a type that differs only in case is not reused.
            WallType result = CheckForExistingWallType(typeName, uiApplication);
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("NewWallType and params set");
                if (result != null)
                {
                    // With no wall passed in, an existing type is only returned, and nothing in
                    // the document changes.
                    selectedwall?.ChangeTypeId(result.Id);
                }
                else
                {
                    if (selectedwall == null)
                    {
                        // With no wall to copy from, the base type is the one named "Wall 1". It
                        // is copied in from the SLBT_szablon.rte template when the project lacks
                        // it.
                        result = CheckForExistingWallType("Wall 1", uiApplication);
                        if (result == null)
                        {
                            LoadWallType(document, Path.Combine(apppath, "SLBT_szablon.rte"));
                            // If the template has no "Wall 1" either, result is still null here
                            // and the Duplicate call below throws, which rolls back the
                            // transaction.
                            result = CheckForExistingWallType("Wall 1", uiApplication);
                        }
                    }
                    else
                    {
                        // Duplicating the selected wall's own type keeps its function and other
                        // type properties. ModifyWallStructure then replaces its layers.
                        result = selectedwall.WallType;
                    }
                    // The name cannot clash here, because the lookup above found no wall type with
                    // it. Duplicate returns an ElementType, which is cast to WallType for the
                    // layer work.
                    ElementType elementType = result.Duplicate(typeName);
                    WallType wallType = elementType as WallType;
                    // The fixed GUID names one shared parameter. If the new type does not carry
                    // it, the whole parameter set is taken as unbound and AddParameters binds it
                    // to the project before any values are written.
                    Guid.TryParse("8a714645-bbd0-40d2-adb1-376fbc530c4b", out var productId);
                    if (elementType.get_Parameter(productId) == null)
                    {
                        AddParameters(apppath, uiApplication, paramlist);
                    }
                    // The thickness and material used for the layers are read from the same
                    // paramlist that supplies the values below.
                    ModifyWallStructure(wallType, uiApplication, paramlist, insulationName, insulationThickness, Path.Combine(apppath, "SLBT_szablon.rte"));
                    // Each Param is matched by its shared-parameter GUID on the new type. Entries
                    // that the type does not have are skipped silently, and each value is written
                    // according to the parameter's storage type.
                    foreach (Param param in paramlist)
                    {
                        Parameter parameter = elementType.get_Parameter(param.ParameterId);
                        if (parameter != null)
                        {
                            double num;
                            switch (parameter.StorageType)
                            {
                                case StorageType.String:
                                    parameter.Set(param.Value);
                                    break;
                                case StorageType.Double:
                                    {
                                        double value = 0.0;
                                        if (new string[7] { "4b014338-15da-4e69-8a30-d7a9552a660f", "f8928802-cad8-4253-a305-04aaf9132a07", "230194dd-5840-4e71-b719-66b3ccec237c", "0e396cee-1887-4ffe-b5bc-988eadf210ce", "615a1211-d298-465a-bd32-4355979687ab", "31f4b3bd-9efb-4399-9920-92e48c335903", "0875e8ea-a79b-484e-a23f-288c8c7d62f2" }.Contains(param.ParameterId.ToString()))
                                        {
                                            value = Convert.ToDouble(param.Value) / ImperialDutRatio(DisplayUnitType.DUT_MILLIMETERS);
                                        }
                                        else if (new string[1] { "6a995efd-270f-42d4-b5ad-fb91b9c3a6dc" }.Contains(param.ParameterId.ToString()))
                                        {
                                            // This GUID uses display unit value 189.
                                            // ImperialDutRatio has no case for 189, so the default
                                            // ratio of 1.0 applies and the number is stored as
                                            // given.
                                            value = Convert.ToDouble(param.Value) / ImperialDutRatio((DisplayUnitType)189);
                                        }
                                        else
                                        {
                                            // All other doubles use the parameter's own display
                                            // unit. For a square-metre parameter the ratio is
                                            // 0.09290304, so "10" is stored as 10 / 0.09290304 ≈
                                            // 107.64 internal square feet.
                                            value = Convert.ToDouble(param.Value) / ImperialDutRatio(parameter.DisplayUnitType);
                                        }
                                        parameter.Set(value);
                                        break;
                                    }
                                case StorageType.Integer:
                                    // Text that is not an integer, such as "2.5", makes
                                    // Convert.ToInt32 throw, which ends NewWallType and rolls back
                                    // the whole transaction.
                                    num = Convert.ToInt32(param.Value);
                                    parameter.Set(num);
                                    break;
                                case StorageType.ElementId:
                                    {
                                        // ElementId parameters are filled with a material found by
                                        // exact name. The materials are collected again for each
                                        // such Param.
                                        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document).OfClass(typeof(Material));
                                        IEnumerable<Material> materials = filteredElementCollector.ToElements().Cast<Material>();
                                        IEnumerable<Material> matches = materials.Where((Material materialElement) => materialElement.Name == param.Value);
                                        Material material = null;
                                        // When no material of that name is in the project, the
                                        // parameter keeps its old value. Unlike
                                        // ModifyWallStructure, this step does not copy the
                                        // material from the template.
                                        if (matches.Count() > 0)
                                        {
                                            material = matches.First();
                                            // Any failure while setting the material is swallowed,
                                            // so a material the parameter rejects leaves the old
                                            // value without stopping the other parameters.
                                            try
                                            {
                                                parameter.Set(material.Id);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    // StorageType.None and any other storage type receive the raw
                                    // string.
                                    parameter.Set(param.Value);
                                    break;
                            }
                        }
                    }
                    // The freshly duplicated type becomes the return value and is assigned to the
                    // selected wall, if one was passed.
                    result = wallType;
                    selectedwall?.ChangeTypeId(result.Id);
                }
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Returns the first element of the given class whose Name equals name exactly
        /// (case-sensitive), or null when there is none. The class defaults to WallType when type
        /// is null.
        /// </summary>
        private static Element FindType(Document _document, string name, bool first = true, Type type = null)
        {
            if (type == null)
            {
                type = typeof(WallType);
            }
            IEnumerable<Element> enumerable = from wt in new FilteredElementCollector(_document).OfClass(type)
                                              where wt.Name.Equals(name)
                                              select wt;
            if (enumerable.Count() == 0)
            {
                // Callers treat null as "not in the project" and then copy the element from the
                // template file.
                return null;
            }
            return enumerable.ElementAt(0);
        }

        /// <summary>
        /// Copies the wall types named "Wall 1" from the template into the document. Nothing is
        /// copied when there is no match. The template is closed again.
        /// </summary>
        private static void LoadWallType(Document target, string path)
        {
            string elementName = "Wall 1";
            // The template is opened as a separate document. The copy goes into target, which must
            // already have an open transaction; NewWallType provides one.
            Document template = target.Application.OpenDocumentFile(path);
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(template).OfClass(typeof(WallType));
            List<ElementId> list = new List<ElementId>();
            foreach (Element item in filteredElementCollector)
            {
                if (string.IsNullOrWhiteSpace(elementName) || item.Name.Equals(elementName))
                {
                    list.Add(item.Id);
                }
            }
            CopyPasteOptions options = new CopyPasteOptions();
            if (list.Count > 0)
            {
                // The identity transform copies the types unchanged. Dependent elements they
                // reference, such as materials, come along with them.
                ElementTransformUtils.CopyElements(template, list, target, Transform.Identity, options);
            }
            // Closing without saving leaves the template file on disk untouched.
            template.Close(false);
        }

        /// <summary>
        /// Copies materials named name from the template document. A blank name copies every
        /// material. Returns the first copied id, or null when nothing matched. The template is closed
        /// again.
        /// </summary>
        private static ElementId LoadMaterialType(Document target, string path, string name)
        {
            // Only called with a transaction open on target, because CopyElements modifies it.
            Document template = target.Application.OpenDocumentFile(path);
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(template).OfClass(typeof(Material));
            List<ElementId> list = new List<ElementId>();
            foreach (Element item in filteredElementCollector)
            {
                if (string.IsNullOrWhiteSpace(name) || item.Name.Equals(name))
                {
                    list.Add(item.Id);
                }
            }
            CopyPasteOptions options = new CopyPasteOptions();
            ElementId copied = null;
            if (list.Count > 0)
            {
                // When several materials were copied (blank name), only the first id that
                // CopyElements returns is handed back.
                copied = ElementTransformUtils.CopyElements(template, list, target, Transform.Identity, options).First();
            }
            template.Close(false);
            return copied;
        }

        /// <summary>
        /// Looks up a wall type by exact, case-sensitive name in the active document. It returns
        /// null when none exists, and NewWallType uses this to choose between reusing and creating
        /// a type.
        /// </summary>
        private static WallType CheckForExistingWallType(string newWallTypeName, UIApplication uiApplication)
        {
            IEnumerable<WallType> enumerable = from element in new FilteredElementCollector(uiApplication.ActiveUIDocument.Document).OfClass(typeof(WallType))
                                               where element.Name.Equals(newWallTypeName)
                                               select element as WallType;
            if (enumerable.Count() == 0)
            {
                return null;
            }
            return enumerable.ElementAt(0);
        }

        /// <summary>
        /// Returns the layer count of the wall's type, or -1 when the type has no compound
        /// structure.
        /// </summary>
        private static int LayersCount(this Wall wall)
        {
            CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
            if (compoundStructure == null)
            {
                return -1;
            }
            return compoundStructure.LayerCount;
        }

        /// <summary>
        /// Replaces every layer of the type: an optional insulation layer, which becomes the single
        /// exterior shell layer, followed by one structural core layer. Thickness and material come
        /// from paramlist. If paramlist lacks them, they default to 100 mm and "material landarex".
        /// Materials missing from the project are copied from the template file.
        /// </summary>
        private static void ModifyWallStructure(WallType wallType, UIApplication app, ArrayList paramlist, string insulationName, double insulationThickness, string path)
        {
            Document document = app.ActiveUIDocument.Document;
            CompoundStructure compoundStructure = wallType.GetCompoundStructure();
            // The current layers are read only to get a list object, and it is emptied below.
            IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
            // This GUID is also the first entry in the millimetre list in NewWallType, so its
            // value is read as millimetres. The default of 100 then means 100 mm.
            Guid.TryParse("4b014338-15da-4e69-8a30-d7a9552a660f", out var thicknessId);
            double thickness = 100.0;
            Guid.TryParse("0a1819c5-904b-4cf4-9c26-0ab4af442390", out var materialParameterId);
            string materialName = "material landarex";
            // If paramlist holds the same GUID more than once, the last entry wins.
            foreach (Param param in paramlist)
            {
                if (param.ParameterId == thicknessId)
                {
                    thickness = Convert.ToDouble(param.Value);
                }
                if (param.ParameterId == materialParameterId)
                {
                    materialName = param.Value;
                }
            }
            // Every previous layer, including finish and membrane layers, is dropped. The type
            // ends up with at most two layers.
            layers.Clear();
            Element element = null;
            ElementId materialId = null;
            CompoundStructureLayer compoundStructureLayer = null;
            int shellLayersOutside = 0;
            if (!string.IsNullOrEmpty(insulationName))
            {
                // Existing project materials are preferred. Only a missing one is copied from the
                // template, and LoadMaterialType returns null when the template lacks it as well.
                element = FindType(document, insulationName, first: true, typeof(Material));
                if (element == null)
                {
                    materialId = LoadMaterialType(document, path, insulationName);
                }
                else
                {
                    materialId = element.Id;
                }
                // The insulation thickness is in millimetres. The default of 100 gives 100 / 304.8
                // ≈ 0.328 ft.
                compoundStructureLayer = new CompoundStructureLayer(insulationThickness / ImperialDutRatio(DisplayUnitType.DUT_MILLIMETERS), MaterialFunctionAssignment.Insulation, materialId);
                layers.Add(compoundStructureLayer);
                // This counter is used for the exterior shell count below. It is 1 only when an
                // insulation layer was added first.
                shellLayersOutside = 1;
            }
            element = FindType(document, materialName, first: true, typeof(Material));
            if (element == null)
            {
                materialId = LoadMaterialType(document, path, materialName);
            }
            else
            {
                materialId = element.Id;
            }
            // The structural layer is always added, and it is the last layer in the list.
            compoundStructureLayer = new CompoundStructureLayer(thickness / ImperialDutRatio(DisplayUnitType.DUT_MILLIMETERS), MaterialFunctionAssignment.Structure, materialId);
            layers.Add(compoundStructureLayer);
            compoundStructure.SetLayers(layers);
            // Layers run from the exterior face, so one exterior shell layer marks the insulation
            // as outside the core. Zero is used when there is no insulation.
            compoundStructure.SetNumberOfShellLayers(ShellLayerType.Interior, 0);
            // The layer list runs from the exterior face, so an exterior shell count of one puts
            // only the insulation layer outside the core.
            compoundStructure.SetNumberOfShellLayers(ShellLayerType.Exterior, shellLayersOutside);
            // IsValid reports each problem as a key and value pair. These are joined as "key ->
            // value" lines into the exception message, which propagates to NewWallType and rolls
            // back its transaction.
            if (!compoundStructure.IsValid(app.ActiveUIDocument.Document, out var errors, out var swaps))
            {
                throw new Exception(string.Join("\n", (from x in errors select x.Key + " -> " + x.Value).ToArray()));
            }
            // The type is only written after validation succeeds.
            wallType.SetCompoundStructure(compoundStructure);
        }

        /// <summary>
        /// Binds shared parameters from SOLBETsharedparametersfile.txt in apppath to the document
        /// as project parameters. SLBT_Beams_m2 becomes an instance parameter on walls. Any other
        /// definition whose GUID matches a Param with a nonzero RevitGroupId becomes a type
        /// parameter: on walls and structural framing when RevitGroupId is above 900, on walls
        /// alone otherwise. The document must have an open transaction, because the binding map is
        /// modified.
        /// </summary>
        private static void AddParameters(string apppath, UIApplication uiApplication, ArrayList paramlist, params Category[] additionalCategories)
        {
            Document document = uiApplication.ActiveUIDocument.Document;
            DefinitionFile definitionFile = document.Application.OpenSharedParameterFile();
            string fileName = Path.Combine(apppath, "SOLBETsharedparametersfile.txt");
            // Switches the session's shared parameter file setting when it points elsewhere. The
            // change remains after this method returns.
            if (definitionFile == null || uiApplication.Application.SharedParametersFilename != fileName)
            {
                uiApplication.Application.SharedParametersFilename = fileName;
                definitionFile = uiApplication.Application.OpenSharedParameterFile();
            }
            CategorySet wallsAndFraming = uiApplication.Application.Create.NewCategorySet();
            CategorySet wallsOnly = uiApplication.Application.Create.NewCategorySet();
            Category walls = Category.GetCategory(document, BuiltInCategory.OST_Walls);
            Category framing = document.Settings.Categories[BuiltInCategory.OST_StructuralFraming];
            wallsAndFraming.Insert(walls);
            wallsAndFraming.Insert(framing);
            wallsOnly.Insert(walls);
            // Every definition in every group is visited. Each match leads to one binding call, so
            // duplicate Params for the same GUID call it again.
            foreach (DefinitionGroup group in definitionFile.Groups)
            {
                foreach (ExternalDefinition definition in group.Definitions)
                {
                    // The continue keeps this definition out of the paramlist matching below.
                    if (definition.Name == "SLBT_Beams_m2")
                    {
                        RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, wallsOnly, BuiltInParameterGroup.INVALID, inst: true);
                        continue;
                    }
                    foreach (Param param in paramlist)
                    {
                        // Params are matched by GUID. A RevitGroupId of 0 means the Param is not
                        // bound here.
                        if (!(param.ParameterId == definition.GUID) || param.RevitGroupId == 0)
                        {
                            continue;
                        }
                        int groupNumber = param.RevitGroupId;
                        // Values above 900 carry the group number plus 900; for example, 903
                        // selects group 3 and also widens the categories to include structural
                        // framing.
                        if (param.RevitGroupId > 900)
                        {
                            groupNumber -= 900;
                        }
                        BuiltInParameterGroup parameterGroup = BuiltInParameterGroup.INVALID;
                        // Group numbers 1 to 18 map to fixed BuiltInParameterGroup values. Number
                        // 5 and any number outside that range leave the parameter ungrouped
                        // (INVALID).
                        switch (groupNumber)
                        {
                            case 1:
                                parameterGroup = (BuiltInParameterGroup)(-5000175);
                                break;
                            case 2:
                                parameterGroup = (BuiltInParameterGroup)(-5000100);
                                break;
                            case 3:
                                parameterGroup = (BuiltInParameterGroup)(-5000174);
                                break;
                            case 4:
                                parameterGroup = (BuiltInParameterGroup)(-5000104);
                                break;
                            case 5:
                                parameterGroup = BuiltInParameterGroup.INVALID;
                                break;
                            case 6:
                                parameterGroup = (BuiltInParameterGroup)(-5000110);
                                break;
                            case 7:
                                parameterGroup = (BuiltInParameterGroup)(-5000105);
                                break;
                            case 8:
                                parameterGroup = (BuiltInParameterGroup)(-5000113);
                                break;
                            case 9:
                                parameterGroup = (BuiltInParameterGroup)(-5000111);
                                break;
                            case 10:
                                parameterGroup = (BuiltInParameterGroup)(-5000103);
                                break;
                            case 11:
                                parameterGroup = (BuiltInParameterGroup)(-5000131);
                                break;
                            case 12:
                                parameterGroup = (BuiltInParameterGroup)(-5000101);
                                break;
                            case 13:
                                parameterGroup = (BuiltInParameterGroup)(-5000186);
                                break;
                            case 14:
                                parameterGroup = (BuiltInParameterGroup)(-5000123);
                                break;
                            case 15:
                                parameterGroup = (BuiltInParameterGroup)(-5000127);
                                break;
                            case 16:
                                parameterGroup = (BuiltInParameterGroup)(-5000165);
                                break;
                            case 17:
                                parameterGroup = (BuiltInParameterGroup)(-5000173);
                                break;
                            case 18:
                                parameterGroup = (BuiltInParameterGroup)(-5000119);
                                break;
                            default:
                                parameterGroup = BuiltInParameterGroup.INVALID;
                                break;
                        }
                        // The same over-900 test chooses the category set. The binding is a type
                        // binding in both branches.
                        if (param.RevitGroupId > 900)
                        {
                            RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, wallsAndFraming, parameterGroup, inst: false);
                        }
                        else
                        {
                            RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, wallsOnly, parameterGroup, inst: false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reopens the session's shared parameter file and finds the first definition named name in
        /// any group. It then binds that definition to cats as an instance or type parameter, under
        /// the given parameter group. It throws when no file is set or no definition has that name.
        /// </summary>
        private static void RawCreateProjectParameterFromExistingSharedParameter(UIApplication uiApplication, string name, CategorySet cats, BuiltInParameterGroup group, bool inst)
        {
            var definitionFile = uiApplication.Application.OpenSharedParameterFile();
            if (definitionFile == null)
            {
                throw new Exception("No SharedParameter File!");
            }
            // Each group and definition pair is flattened and filtered by exact name. The group is
            // carried along but only the definition is kept.
            var definitions = definitionFile.Groups.Cast<DefinitionGroup>().SelectMany(dg => dg.Definitions.Cast<ExternalDefinition>(), (dg, d) => new { dg, d })
                .Where(b => b.d.Name.Equals(name)).Select(b => b.d);
            // A count below one means that no definition in any group has this name.
            if (definitions == null || definitions.Count() < 1)
            {
                throw new Exception("Invalid Name Input!");
            }
            var definition = definitions.First();
            Binding binding = null;
            if (inst)
            {
                binding = uiApplication.Application.Create.NewInstanceBinding(cats);
            }
            else
            {
                binding = uiApplication.Application.Create.NewTypeBinding(cats);
            }
            var bindingMap = uiApplication.ActiveUIDocument.Document.ParameterBindings;
            // The binding goes into the active document's ParameterBindings, so a transaction must
            // already be open on it.
            bindingMap.Insert(definition,
                              binding, group);
        }

        /// <summary>
        /// Copies the named material from SLBT_szablon.rte into the project inside its own
        /// transaction. It returns true only when the material was missing and a copy was made. It
        /// returns false when the material already existed, when the template lacks it, or when any
        /// exception occurred; in the last case the transaction rolls back when disposed.
        /// </summary>
        public static bool LoadMaterial(ExternalCommandData commandDat, string materialName, string apppath)
        {
            Document document = commandDat.Application.ActiveUIDocument.Document;
            bool result = false;
            try
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("AddMaterial");
                    // The && short-circuits, so the template is opened only when the project does
                    // not already have the material.
                    if (FindType(document, materialName, first: true, typeof(Material)) == null && LoadMaterialType(document, Path.Combine(apppath, "SLBT_szablon.rte"), materialName) != null)
                    {
                        result = true;
                    }
                    transaction.Commit();
                }
                return result;
            }
            catch
            {
                return result;
            }
        }

        /// <summary>
        /// Gathers every door and window family instance hosted by the wall, plus each Opening
        /// element among its inserts, and wraps each one through holeFactory.Create. The list then
        /// goes to BeamClass.BeamsToHoles together with the beams. With no wall passed, the first
        /// selected wall is used, and First throws when the selection contains no wall.
        /// </summary>
        public static IEnumerable<HoleType> GetWallHoles(ExternalCommandData commandDat, string apppath, List<Subgroup> beams, Wall wall = null)
        {
            Document document = commandDat.Application.ActiveUIDocument.Document;
            if (wall == null)
            {
                IList<Wall> selectedWalls = commandDat.Application.ActiveUIDocument.Selection.GetElementIds().Select(x => document.GetElement(x)).OfType<Wall>().ToList();
                wall = selectedWalls.First();
            }
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(wall.Document);
            List<BuiltInCategory> categoryList = new List<BuiltInCategory>
            {
                BuiltInCategory.OST_Doors,
                BuiltInCategory.OST_Windows
            };
            ElementMulticategoryFilter elementMulticategoryFilter = new ElementMulticategoryFilter(categoryList);
            filteredElementCollector.WherePasses(elementMulticategoryFilter);
            // The collector spans the whole document. Hosting is decided by comparing the host's
            // id with the wall's id, so doors and windows in other walls are excluded.
            IEnumerable<FamilyInstance> familyInstances = from x in filteredElementCollector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                                                          where x.Host != null && x.Host.Id.Equals(wall.Id)
                                                          select x;
            // FindInserts is asked for rectangular openings but not for shadows or embedded walls.
            // Of its results, only Opening elements are kept, because family inserts were already
            // collected above.
            IEnumerable<Opening> openings = from x in wall.FindInserts(addRectOpenings: true, includeShadows: false, includeEmbeddedWalls: false, includeSharedEmbeddedInserts: false).Select(x => wall.Document.GetElement(x))
                                            where x is Opening
                                            select x as Opening;
            List<HoleInstance> holes = new List<HoleInstance>();
            // Family instances come first and openings second in the list passed on.
            holes.AddRange(from x in familyInstances
                           select holeFactory.Create(x));
            holes.AddRange(from x in openings
                           select holeFactory.Create(x));
            return BeamClass.BeamsToHoles(holes, beams, wall);
        }

        /// <summary>
        /// Replaces the current selection with the hole's own element, inside a transaction named
        /// "Addbeams". Any exception is swallowed after rolling back a transaction that has
        /// started, so a failure leaves the selection as it was.
        /// </summary>
        public static void SelectHole(ExternalCommandData commandDat, HoleType hole)
        {
            Transaction transaction = null;
            try
            {
                UIDocument activeUIDocument = commandDat.Application.ActiveUIDocument;
                using (transaction = new Transaction(activeUIDocument.Document))
                {
                    transaction.Start("Addbeams");
                    List<ElementId> list = new List<ElementId>();
                    list.Add(hole.HoleInstance.Id);
                    activeUIDocument.Selection.SetElementIds(list);
                    transaction.Commit();
                }
            }
            catch (Exception)
            {
                if (transaction.HasStarted())
                {
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Replaces the lintel beams over one hole. The beams already placed are deleted, each beam
        /// of hole.SelectedBeams is inserted, and the wall's SLBT_Beams_m2 total is adjusted by the
        /// difference in area. Insertbeam commits and restarts the same transaction for each beam,
        /// so deletions and earlier beams are already saved if a later step fails.
        /// </summary>
        public static void Addbeam(ExternalCommandData commandDat, string apppath, string rfapath, HoleType hole)
        {
            Wall wall = hole.HoleInstance.Host as Wall;
            UIDocument doc = commandDat.Application.ActiveUIDocument;
            using (Transaction transaction = new Transaction(doc.Document))
            {
                // FailureHandler deletes warnings or resolves them, and returns a rollback result
                // for errors. Clearing after rollback keeps failures from reappearing once a
                // rollback has happened.
                FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                FailureHandler failureHandler = new FailureHandler();
                failureHandlingOptions.SetFailuresPreprocessor(failureHandler);
                failureHandlingOptions.SetClearAfterRollback(newValue: true);
                transaction.SetFailureHandlingOptions(failureHandlingOptions);
                transaction.Start("Addbeams");
                double replacedArea = 0.0;
                if (hole.CurrentBeams.Count > 0)
                {
                    // Only ids that still resolve to family instances are deleted. Entries whose
                    // elements are already gone are just dropped below.
                    IList<ElementId> placed = hole.CurrentBeams.Where(x => doc.Document.GetElement(x) is FamilyInstance).ToList();
                    if (placed != null && placed.Count > 0)
                    {
                        // The replaced set's area, as it was added below from its lintel type, named
                        // in the lintel's SLBT_BeamType, is taken off the wall's SLBT_Beams_m2 again.
                        string replacedName = new Params(doc.Document.GetElement(placed[0]), "SLBT_BeamType").AsString();
                        // The set of beams to replace is found by name among all possible beam
                        // sets, and the first match gives the size. An unknown name subtracts no
                        // area.
                        BeamType replaced = hole.PossibleBeams.SelectMany(s => s.beams).FirstOrDefault(b => b.Name == replacedName);
                        // For example, Height 24 and Length 150 give 24 × 150 / 10000 = 0.36.
                        replacedArea = replaced == null ? 0.0 : replaced.Height * replaced.Length / 10000.0;
                        doc.Document.Delete(placed);
                    }
                    // The hole's list and the stored beam ids for the opening are cleared even
                    // when none of the old elements still existed.
                    hole.CurrentBeams.Clear();
                    BeamClass.ClearbeamIdsForOpening(hole.HoleInstance);
                }
                AddbeamParameters addbeamParameters = new AddbeamParameters();
                // Wall.Orientation is the wall's exterior normal. The angle from the Y axis to it,
                // measured about Z, later turns each beam's local Y offset to point across the
                // wall.
                addbeamParameters.Angle = XYZ.BasisY.AngleOnPlaneTo(wall.Orientation, XYZ.BasisZ);
                addbeamParameters.CoreCenter = wall.GetWallLine(Extensions.WallPosition.CoreCenter);
                addbeamParameters.hole = hole;
                addbeamParameters.Wall = wall;
                addbeamParameters.WallCenter = wall.GetWallLine(Extensions.WallPosition.WallCenter);
                addbeamParameters.WallStructure = wall.GetStructure(false);
                // beamNumber gives each beam its index in the set, so SetPositionAndRotation can
                // place the beams side by side across the wall thickness.
                for (int i = 0; i < hole.SelectedBeams.beams.Count; i++)
                {
                    addbeamParameters.Currentbeam = hole.SelectedBeams.beams[i];
                    addbeamParameters.beamNumber = i;
                    Insertbeam(transaction, commandDat, addbeamParameters, apppath, rfapath);
                }
                // The fixed GUID names the wall parameter that holds the running total as text.
                Guid.TryParse("aba12b2d-6f76-4663-abf3-8abefa745f51", out var beamsAreaId);
                Parameter parameter = wall.get_Parameter(beamsAreaId);
                if (parameter != null)
                {
                    // A null string converts to 0, so a wall without a stored total starts from
                    // zero. Parsing and formatting both follow the current culture.
                    double area = Convert.ToDouble(parameter.AsString());
                    // Currentbeam still holds the last beam of the loop, so that beam's area is
                    // added. For example, 1.20 + 0.36 − 0.30 = 1.26.
                    area += addbeamParameters.Currentbeam.Height * addbeamParameters.Currentbeam.Length / 10000.0 - replacedArea;
                    parameter.Set(area.ToString());
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Measures a family instance whose own size reads as zero. Inside a throwaway "temp"
        /// transaction it sets the demolished phase equal to the created phase, regenerates, and
        /// clones the first geometry object of the first dependent wall. The transaction is then
        /// rolled back, so the phase change does not remain. The caller must pass a transaction
        /// that is not running, which is why Insertbeam commits first.
        /// </summary>
        private static XYZ GetDemolishedDim(Transaction tx, FamilyInstance fi)
        {
            Document document = fi.Document;
            Solid solid = null;
            if (fi.HasPhases() && fi.ArePhasesModifiable())
            {
                tx.Start("temp");
                fi.DemolishedPhaseId = fi.CreatedPhaseId;
                document.Regenerate();
                IList<ElementId> dependents = fi.GetDependentElements(null);
                foreach (ElementId id in dependents)
                {
                    Element element = document.GetElement(id);
                    if (element is Wall)
                    {
                        GeometryElement geometryElement = element.get_Geometry(new Options());
                        solid = SolidUtils.Clone(geometryElement.First() as Solid);
                        break;
                    }
                }
                tx.RollBack();
            }
            // Moving the solid into the instance's own coordinates makes the box extents follow
            // the instance's local X, Y and Z instead of the project axes.
            Solid geom = SolidUtils.CreateTransformed(solid, fi.GetTotalTransform().Inverse);
            BoundingBoxXYZ boundingBox = geom.GetBoundingBox();
            // The result is the size of the box along each axis, not a position.
            return boundingBox.Max - boundingBox.Min;
        }

        /// <summary>
        /// Places one beam of the selected set over the hole. It first commits the caller's
        /// transaction, which saves what was done so far and frees tx for GetDemolishedDim. It then
        /// restarts tx, creates the instance and positions it, and records the beam in
        /// SLBT_BeamType text.
        /// </summary>
        private static void Insertbeam(Transaction tx, ExternalCommandData commandDat, AddbeamParameters parameters, string apppath, string rfapath)
        {
            tx.Commit();
            XYZ holeSize = parameters.hole.HoleInstance.Dimensions();
            // A zero height means the hole's size could not be read directly. The demolished-phase
            // measurement supplies the height, and also the width when that is zero too; the Y
            // size is kept in both cases.
            if (holeSize.Z == 0.0)
            {
                XYZ demolishedDim = GetDemolishedDim(tx, parameters.hole.HoleInstance.Element as FamilyInstance);
                if (holeSize.X == 0.0)
                {
                    holeSize = new XYZ(demolishedDim.X, holeSize.Y, demolishedDim.Z);
                }
                else
                {
                    holeSize = new XYZ(holeSize.X, holeSize.Y, demolishedDim.Z);
                }
            }
            // Restarting the same transaction object lets Addbeam commit all later changes at its
            // end.
            tx.Start();
            FamilyInstance fi = Find(commandDat, parameters.Wall, parameters.Currentbeam, apppath, rfapath);
            XYZ locationPoint = parameters.hole.HoleInstance.LocationPoint;
            // The hole's location is projected onto the wall's core center line, keeping the
            // hole's own Z, so beams sit in the middle of the core and not the finish.
            XYZ corePoint = parameters.CoreCenter.ProjectPoint(locationPoint);
            // These two built-in parameters, cast from fixed numbers, are set to 0 when the
            // instance has them.
            Parameter parameter = fi.get_Parameter((BuiltInParameter)(-1152364));
            if (parameter != null)
            {
                parameter.Set(0);
            }
            parameter = fi.get_Parameter((BuiltInParameter)(-1152365));
            if (parameter != null)
            {
                parameter.Set(0);
            }
            // The base point is raised by the hole's Z size above the projected point; for
            // example, a point at Z 0 and a height of 7 ft gives Z 7 ft.
            XYZ basePosition = new XYZ(corePoint.X, corePoint.Y, corePoint.Z + holeSize.Z);
            if (!SetPositionAndRotation(fi, basePosition, parameters.Angle, parameters.beamNumber, parameters.hole))
            {
                Params elevation = new Params(fi, (BuiltInParameter)(-1150144));
                if (!elevation.HasValue)
                {
                    elevation = new Params(fi, (BuiltInParameter)(-1001364));
                }
                elevation.Set(basePosition.Z);
            }
            SetSLBT_BeamTypeParam(parameters.hole.HoleInstance, fi.Id, parameters.Currentbeam);
        }

        /// <summary>
        /// Records that a beam was placed for a hole, as "name-id" text in SLBT_BeamType. For door
        /// or window holes the text goes on the hole element and on its host wall. For rectangular
        /// openings and profile-edit holes it goes only on the host wall, grouped per hole id.
        /// </summary>
        private static void SetSLBT_BeamTypeParam(HoleInstance holeInstance, ElementId elementId, BeamType currentbeam)
        {
            if (holeInstance is FamilyInstanceHole)
            {
                Params instanceParam = new Params(holeInstance, "SLBT_BeamType");
                // An empty value starts a new list. Otherwise ';' separates entries; for example,
                // "U36-55" becomes "U36-55;L24-61" after beam L24 with element id 61.
                StringBuilder instanceText = new StringBuilder(instanceParam.AsString());
                if (instanceText.Length > 0)
                {
                    instanceText.Append(";");
                }
                instanceText.Append(currentbeam.Name);
                instanceText.Append("-");
                instanceText.Append(elementId.IntegerValue);
                instanceParam.Set(instanceText.ToString());
                // The host wall gets the same ';'-separated "name-id" entry appended to its own
                // SLBT_BeamType text.
                Params hostParam = new Params(holeInstance.Host, "SLBT_BeamType");
                StringBuilder hostText = new StringBuilder(hostParam.AsString());
                if (hostText.Length > 0)
                {
                    hostText.Append(";");
                }
                hostParam.Set(hostText.ToString());
                hostText.Append(currentbeam.Name);
                hostText.Append("-");
                hostText.Append(elementId.IntegerValue);
                hostParam.Set(hostText.ToString());
            }
            else if (holeInstance is RectangularOpeninghole || holeInstance is WallProfileEditHole)
            {
                Params hostParam = new Params(holeInstance.Host, "SLBT_BeamType");
                string holeId = holeInstance.Id.ToString();
                // The host stores one entry per opening, separated by '^'. Each entry is
                // "holeId;name-id;name-id…". For example, "1203;U36-55^1310;L24-61". The entry is
                // found by its hole id and the ';' after it, so hole 12 does not take hole 1203's.
                List<string> list = (hostParam.AsString() ?? "").Split('^').ToList();
                // An empty host value splits into a single empty entry, so the first join gives a
                // leading '^', as in "^1203;U36-55". SingleOrDefault throws if two entries begin
                // with the same hole id and ';'.
                string entry = list.SingleOrDefault((string x) => x.StartsWith(holeId + ";"));
                var entryText = new StringBuilder(entry);
                var index = -1;
                if (!string.IsNullOrEmpty(entry))
                {
                    index = list.IndexOf(entry);
                }
                else
                {
                    // A hole without an entry gets a new one that starts with its id. The
                    // ";name-id" part appended next completes it, as in "1310;L24-61".
                    entryText.Append(holeId);
                }
                entryText.Append(";");
                entryText.Append(currentbeam.Name);
                entryText.Append("-");
                entryText.Append(elementId.IntegerValue);
                if (index == -1)
                {
                    list.Add(entryText.ToString());
                }
                else
                {
                    // Replacing the entry in place keeps the order of the other holes' entries.
                    list[index] = entryText.ToString();
                }
                hostParam.Set(string.Join("^", list));
            }
        }

        /// <summary>
        /// Returns the point on the line closest to from. Without changeZ the point is first moved
        /// to the line's origin height and the result gets from's Z back; for example, a line from
        /// (0,0,0) to (10,0,0) and the point (4,3,7) give (4,0,7).
        /// </summary>
        private static XYZ ProjectPoint(this Line to, XYZ from, bool changeZ = false)
        {
            IntersectionResult intersectionResult = !changeZ ? to.Project(new XYZ(from.X, from.Y, to.Origin.Z)) : to.Project(from);
            // Normalizing and evaluating with endpoints included turns the raw projection
            // parameter back into a point on the bound line.
            double normalized = to.ComputeNormalizedParameter(intersectionResult.Parameter);
            XYZ point = to.Evaluate(normalized, endPointsIncluded: true);
            if (!changeZ)
            {
                return new XYZ(point.X, point.Y, from.Z);
            }
            return point;
        }

        /// <summary>
        /// Creates one beam instance for type on the given wall. The family symbol is found or
        /// loaded by name (or foundBefore is used), and the instance is created according to the
        /// family's placement type. Shared parameters are bound if missing, the beam type name is
        /// written, and the type's Param values are copied into the symbol while its check value is
        /// still zero. The instance is created at the origin; SetPositionAndRotation moves it
        /// later.
        /// </summary>
        private static FamilyInstance Find(ExternalCommandData commandDat, Wall wall, BeamType type, string apppath, string rfapath, FamilySymbol foundBefore = null, bool duplicate = true)
        {
            FamilySymbol familySymbol;
            XYZ origin = XYZ.Zero;
            string symbolName = type.Name;
            // U36 and U42 have separate symbols for interior walls, named with a "w" suffix, so
            // "U36" on an interior wall looks for "U36w".
            if (symbolName == "U36" || symbolName == "U42")
            {
                if (wall.WallType.Function == WallFunction.Interior)
                {
                    symbolName += "w";
                }
            }
            if (foundBefore == null)
            {
                familySymbol = FindSymbol(rfapath, commandDat.Application.ActiveUIDocument.Document, symbolName, BuiltInCategory.OST_StructuralFraming, typeof(FamilySymbol));
                if (familySymbol == null)
                {
                    // FindSymbol already tried to load rfapath/name.rfa, so a null result means no
                    // such family file could be loaded.
                    throw new FileNotFoundException("Family file not found: " + Path.Combine(rfapath, symbolName + ".rfa"));
                }
                // FindSymbol matches by type name, but a symbol with another name is duplicated
                // under symbolName so later searches find it directly.
                if (duplicate && familySymbol != null && !familySymbol.Name.Equals(symbolName))
                {
                    familySymbol = familySymbol.Duplicate(symbolName) as FamilySymbol;
                }
            }
            else
            {
                familySymbol = foundBefore;
            }
            FamilyInstance familyInstance;
            if (familySymbol.Family.FamilyPlacementType == FamilyPlacementType.CurveBased)
            {
                XYZ dimensions = type.GetDimensions();
                // The placeholder line runs along X, centred on the origin and as long as the
                // beam's X size; an X size of 2 ft gives (-1,0,0) to (1,0,0).
                Curve curve = Line.CreateBound(new XYZ(-dimensions.X / 2.0, 0.0, 0.0), new XYZ(dimensions.X / 2.0, 0.0, 0.0));
                if (!familySymbol.IsActive)
                {
                    // Revit requires a symbol to be active before an instance of it is created.
                    familySymbol.Activate();
                }
                familyInstance = commandDat.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(curve, familySymbol, null, StructuralType.NonStructural);
            }
            else if (familySymbol.Family.FamilyPlacementType == FamilyPlacementType.CurveDrivenStructural)
            {
                XYZ dimensions = type.GetDimensions();
                Curve curve = Line.CreateBound(new XYZ(-dimensions.X / 2.0, 0.0, 0.0), new XYZ(dimensions.X / 2.0, 0.0, 0.0));
                // Structural beams also need the wall's level as their reference level.
                Level level = commandDat.Application.ActiveUIDocument.Document.GetElement(wall.LevelId) as Level;
                if (!familySymbol.IsActive)
                {
                    familySymbol.Activate();
                }
                familyInstance = commandDat.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(curve, familySymbol, level, StructuralType.Beam);
            }
            else
            {
                if (!familySymbol.IsActive)
                {
                    familySymbol.Activate();
                }
                // Any other placement type is hosted on the wall at the origin point.
                familyInstance = commandDat.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(origin, familySymbol, wall, StructuralType.NonStructural);
            }
            // If the new instance lacks this GUID, the beam's shared parameters are taken as
            // unbound and are bound before any values are written.
            Guid.TryParse("0e396cee-1887-4ffe-b5bc-988eadf210ce", out var parameterId);
            if (familyInstance.get_Parameter(parameterId) == null)
            {
                AddBeamParameters(apppath, commandDat.Application, familyInstance, type.Parameters);
            }
            Guid.TryParse("8fb98576-1749-4e89-8e7f-893d45fa155f", out parameterId);
            Parameter parameter = familyInstance.get_Parameter(parameterId);
            if (parameter != null)
            {
                parameter.Set(type.Name);
            }
            Guid.TryParse("230194dd-5840-4e71-b719-66b3ccec237c", out parameterId);
            parameter = familyInstance.get_Parameter(parameterId);
            // Type values are copied only while this symbol parameter is still zero. A symbol
            // filled by an earlier beam is left as it is, and the values are shared by all
            // instances of that symbol.
            if (parameter != null && parameter.AsDouble() == 0.0)
            {
                foreach (Param param in type.Parameters)
                {
                    Parameter symbolParameter = familyInstance.Symbol.get_Parameter(param.ParameterId);
                    // Read-only parameters of the symbol are skipped.
                    if (symbolParameter != null && !symbolParameter.IsReadOnly)
                    {
                        double num;
                        switch (symbolParameter.StorageType)
                        {
                            case StorageType.String:
                                symbolParameter.Set(param.Value);
                                break;
                            case StorageType.Double:
                                {
                                    double value = 0.0;
                                    // These conversions follow the same rules as in NewWallType.
                                    // Millimetre GUIDs are divided by 304.8, the single GUID with
                                    // unit 189 is divided by 1.0, and all others use the
                                    // parameter's display unit. There is no ElementId case, so
                                    // such parameters fall to the string default.
                                    if (new string[7] { "4b014338-15da-4e69-8a30-d7a9552a660f", "f8928802-cad8-4253-a305-04aaf9132a07", "230194dd-5840-4e71-b719-66b3ccec237c", "0e396cee-1887-4ffe-b5bc-988eadf210ce", "615a1211-d298-465a-bd32-4355979687ab", "31f4b3bd-9efb-4399-9920-92e48c335903", "0875e8ea-a79b-484e-a23f-288c8c7d62f2" }.Contains(param.ParameterId.ToString()))
                                    {
                                        value = Convert.ToDouble(param.Value) / ImperialDutRatio(DisplayUnitType.DUT_MILLIMETERS);
                                    }
                                    else if (new string[1] { "6a995efd-270f-42d4-b5ad-fb91b9c3a6dc" }.Contains(param.ParameterId.ToString()))
                                    {
                                        value = Convert.ToDouble(param.Value) / ImperialDutRatio((DisplayUnitType)189);
                                    }
                                    else
                                    {
                                        value = Convert.ToDouble(param.Value) / ImperialDutRatio(symbolParameter.DisplayUnitType);
                                    }
                                    symbolParameter.Set(value);
                                    break;
                                }
                            case StorageType.Integer:
                                num = Convert.ToInt32(param.Value);
                                symbolParameter.Set(num);
                                break;
                            default:
                                symbolParameter.Set(param.Value);
                                break;
                        }
                    }
                }
            }
            return familyInstance;
        }

        /// <summary>
        /// Binds the beam-related shared parameters from SOLBETsharedparametersfile.txt in apppath.
        /// SLBT_BeamType becomes an instance parameter on framing, walls, doors and windows, and
        /// SLBT_Beams_m2 an instance parameter on walls. Any other definition matching a Param with
        /// a nonzero RevitGroupId becomes a type parameter: on framing and walls above 900, on
        /// framing alone otherwise. The fi parameter is not read.
        /// </summary>
        public static void AddBeamParameters(string apppath, UIApplication uiApplication, FamilyInstance fi, List<Param> paramlist)
        {
            Document document = uiApplication.ActiveUIDocument.Document;
            DefinitionFile definitionFile = document.Application.OpenSharedParameterFile();
            string fileName = Path.Combine(apppath, "SOLBETsharedparametersfile.txt");
            // As in AddParameters, the session's shared parameter file setting is switched to the
            // file in apppath and stays switched afterwards.
            if (definitionFile == null || uiApplication.Application.SharedParametersFilename != fileName)
            {
                uiApplication.Application.SharedParametersFilename = fileName;
                definitionFile = uiApplication.Application.OpenSharedParameterFile();
            }
            CategorySet framingWallsDoorsWindows = uiApplication.Application.Create.NewCategorySet();
            CategorySet framingAndWalls = uiApplication.Application.Create.NewCategorySet();
            CategorySet framingOnly = uiApplication.Application.Create.NewCategorySet();
            CategorySet wallsOnly = uiApplication.Application.Create.NewCategorySet();
            Category framing = document.Settings.Categories[BuiltInCategory.OST_StructuralFraming];
            Category walls = Category.GetCategory(document, BuiltInCategory.OST_Walls);
            Category doors = document.Settings.Categories[BuiltInCategory.OST_Doors];
            Category windows = document.Settings.Categories[BuiltInCategory.OST_Windows];
            framingOnly.Insert(framing);
            framingAndWalls.Insert(framing);
            framingAndWalls.Insert(walls);
            framingWallsDoorsWindows.Insert(framing);
            framingWallsDoorsWindows.Insert(walls);
            framingWallsDoorsWindows.Insert(doors);
            framingWallsDoorsWindows.Insert(windows);
            wallsOnly.Insert(walls);
            foreach (DefinitionGroup group in definitionFile.Groups)
            {
                foreach (ExternalDefinition definition in group.Definitions)
                {
                    // There is no continue here, so SLBT_BeamType is also compared with paramlist
                    // below and can be bound a second time.
                    if (definition.Name == "SLBT_BeamType")
                    {
                        RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, framingWallsDoorsWindows, BuiltInParameterGroup.INVALID, inst: true);
                    }
                    if (definition.Name == "SLBT_Beams_m2")
                    {
                        RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, wallsOnly, BuiltInParameterGroup.INVALID, inst: true);
                        continue;
                    }
                    foreach (Param param in paramlist)
                    {
                        if (!(param.ParameterId == definition.GUID) || param.RevitGroupId == 0)
                        {
                            continue;
                        }
                        int groupNumber = param.RevitGroupId;
                        if (param.RevitGroupId > 900)
                        {
                            groupNumber -= 900;
                        }
                        BuiltInParameterGroup parameterGroup = BuiltInParameterGroup.INVALID;
                        // The group-number mapping is the same as in AddParameters: numbers 1 to
                        // 18 map to fixed groups, and 5 or anything outside 1 to 18 gives INVALID.
                        switch (groupNumber)
                        {
                            case 1:
                                parameterGroup = (BuiltInParameterGroup)(-5000175);
                                break;
                            case 2:
                                parameterGroup = (BuiltInParameterGroup)(-5000100);
                                break;
                            case 3:
                                parameterGroup = (BuiltInParameterGroup)(-5000174);
                                break;
                            case 4:
                                parameterGroup = (BuiltInParameterGroup)(-5000104);
                                break;
                            case 5:
                                parameterGroup = BuiltInParameterGroup.INVALID;
                                break;
                            case 6:
                                parameterGroup = (BuiltInParameterGroup)(-5000110);
                                break;
                            case 7:
                                parameterGroup = (BuiltInParameterGroup)(-5000105);
                                break;
                            case 8:
                                parameterGroup = (BuiltInParameterGroup)(-5000113);
                                break;
                            case 9:
                                parameterGroup = (BuiltInParameterGroup)(-5000111);
                                break;
                            case 10:
                                parameterGroup = (BuiltInParameterGroup)(-5000103);
                                break;
                            case 11:
                                parameterGroup = (BuiltInParameterGroup)(-5000131);
                                break;
                            case 12:
                                parameterGroup = (BuiltInParameterGroup)(-5000101);
                                break;
                            case 13:
                                parameterGroup = (BuiltInParameterGroup)(-5000186);
                                break;
                            case 14:
                                parameterGroup = (BuiltInParameterGroup)(-5000123);
                                break;
                            case 15:
                                parameterGroup = (BuiltInParameterGroup)(-5000127);
                                break;
                            case 16:
                                parameterGroup = (BuiltInParameterGroup)(-5000165);
                                break;
                            case 17:
                                parameterGroup = (BuiltInParameterGroup)(-5000173);
                                break;
                            case 18:
                                parameterGroup = (BuiltInParameterGroup)(-5000119);
                                break;
                            default:
                                parameterGroup = BuiltInParameterGroup.INVALID;
                                break;
                        }
                        if (param.RevitGroupId > 900)
                        {
                            RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, framingAndWalls, parameterGroup, inst: false);
                        }
                        else
                        {
                            RawCreateProjectParameterFromExistingSharedParameter(uiApplication, definition.Name, framingOnly, parameterGroup, inst: false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a new beam to its place over the hole and turns it parallel to the wall. Its
        /// offset across the wall is derived from its index in hole.SelectedBeams. Point-based
        /// beams get a location point, and curve-based beams get a line at the height of the beam's
        /// Z size. hole must not be null, because its SelectedBeams is read first.
        /// </summary>
        private static bool SetPositionAndRotation(FamilyInstance fi, XYZ basePosition, double rotationAngle, int currentbeamIdx, HoleType hole = null, XYZ additionalTranslation = null, BeamType beam = null)
        {
            BeamTypeSet selectedBeams = hole.SelectedBeams;
            if (additionalTranslation == null)
            {
                additionalTranslation = XYZ.Zero;
            }
            double offset = 0.0;
            int beamCount = 1;
            BeamType beamType = null;
            // With a set, the beam and the beam count come from the set. The beam argument is used
            // only when the hole has no selected set.
            if (selectedBeams != null)
            {
                beamType = selectedBeams.beams[currentbeamIdx];
                beamCount = selectedBeams.beams.Count;
            }
            else
            {
                beamType = beam;
            }
            // The beams are packed side by side, centred on the base point. The offset starts at
            // minus half the set width, adds the widths of earlier beams and then half of this
            // beam's width. If the set width equals the sum of two converted widths of 12 each,
            // the beams sit at -6 and +6.
            if (beamCount > 1)
            {
                offset = -selectedBeams.Dimensions.X / 2.0;
                for (int i = 0; i < currentbeamIdx; i++)
                {
                    offset += Conv.cm(selectedBeams.beams[i].Width);
                }
                offset += Conv.cm(beamType.Width) / 2.0;
            }
            else
            {
                offset = 0.0;
            }
            XYZ dimensions = beamType.GetDimensions();
            // A point-based beam is placed at the base point plus the offset along local Y.
            if (fi.Location is LocationPoint)
            {
                XYZ position = new XYZ(0.0, offset, 0.0) + basePosition;
                (fi.Location as LocationPoint).Point = position + additionalTranslation;
            }
            else
            {
                // The length is the beam's Y size, unless the set's name starts with 'U'. Then
                // U_lenght is divided by 30.48, the centimetre ratio, so 180 gives about 5.906 ft.
                double length = dimensions.Y;
                if (hole.SelectedBeams.Name[0] == 'U')
                {
                    length = hole.U_lenght / ImperialDutRatio(DisplayUnitType.DUT_CENTIMETERS);
                }
                XYZ start = new XYZ(-length / 2.0, offset, dimensions.Z) + basePosition;
                XYZ end = new XYZ(length / 2.0, offset, dimensions.Z) + basePosition;
                (fi.Location as LocationCurve).Curve = Line.CreateBound(start + additionalTranslation, end + additionalTranslation);
            }
            // The rotation axis is a vertical line through the base point, so the offset along Y
            // turns to point along the wall's normal and the beam runs along the wall.
            Line vertLine = Line.CreateBound(basePosition, new XYZ(basePosition.X, basePosition.Y, basePosition.Z + 1.0));
            fi.Location.Rotate(vertLine, rotationAngle);
            if (fi.Location is LocationCurve)
            {
                // The rotated line is rebuilt with both ends at the beam's Z size plus the base
                // and translation heights. The new line runs from the old end point to the old
                // start point, so its direction is reversed.
                Line line = (fi.Location as LocationCurve).Curve as Line;
                if (line != null)
                {
                    XYZ endPoint = line.GetEndPoint(1);
                    XYZ startPoint = line.GetEndPoint(0);
                    double z = dimensions.Z + basePosition.Z + additionalTranslation.Z;
                    endPoint = new XYZ(endPoint.X, endPoint.Y, z);
                    startPoint = new XYZ(startPoint.X, startPoint.Y, z);
                    (fi.Location as LocationCurve).Curve = Line.CreateBound(endPoint, startPoint);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the points that locate an element. An Opening gives its BoundaryRect points, a
        /// point location gives one point and a line location gives its two end points. Any
        /// exception, such as a missing location or a non-line curve, returns the points collected
        /// so far, usually none.
        /// </summary>
        private static IEnumerable<XYZ> GetElementPos(this Element element)
        {
            List<XYZ> list = new List<XYZ>();
            try
            {
                if (element is Opening)
                {
                    Opening opening = element as Opening;
                    list.AddRange(opening.BoundaryRect);
                    return list;
                }
                Location location = element.Location;
                if (location.GetType().Equals(typeof(LocationPoint)))
                {
                    list.Add((location as LocationPoint).Point);
                    return list;
                }
                Line line = (Line)((location as LocationCurve).Curve);
                list.Add(line.GetEndPoint(0));
                list.Add(line.GetEndPoint(1));
                return list;
            }
            catch
            {
                return list;
            }
        }

        /// <summary>
        /// Finds the first element matching the optional category, class (FamilySymbol by default),
        /// exact type name and extra filters. When nothing matches, and first is set and a name is
        /// given, it loads rfapath/name.rfa and searches once more. The repeated search passes
        /// first: false, so a second load is never tried.
        /// </summary>
        private static FamilySymbol FindSymbol(string rfapath, Document _document = null, string name = null, BuiltInCategory? bic = null, Type type = null, bool first = true, params ElementFilter[] additionalFilters)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(_document);
            if (bic.HasValue)
            {
                filteredElementCollector.OfCategory(bic.Value);
            }
            if (type != null)
            {
                filteredElementCollector.OfClass(type);
            }
            else
            {
                filteredElementCollector.OfClass(typeof(FamilySymbol));
            }
            if (!string.IsNullOrWhiteSpace(name))
            {
                ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME));
                // The true argument makes the type-name comparison case-sensitive, so "u36" does
                // not match "U36".
                FilterValueRule filter = new FilterStringRule(provider, new FilterStringEquals(), name, true);
                ElementParameterFilter elementParameterFilter = new ElementParameterFilter(filter);
                filteredElementCollector.WherePasses(elementParameterFilter);
            }
            if (additionalFilters != null)
            {
                foreach (ElementFilter elementFilter in additionalFilters)
                {
                    filteredElementCollector.WherePasses(elementFilter);
                }
            }
            IList<Element> list = filteredElementCollector.ToElements();
            FamilySymbol familySymbol = list.FirstOrDefault() as FamilySymbol;
            if (familySymbol != null)
            {
                return familySymbol;
            }
            if (first && !string.IsNullOrWhiteSpace(name))
            {
                if (TryLoadFamily(_document, rfapath, name, out string newName))
                {
                    FamilySymbol loaded = FindSymbol(rfapath, _document, newName, bic, type, first: false, additionalFilters);
                    // A loaded symbol under another name is duplicated under the requested one, so
                    // the next search by name finds it without loading again.
                    if (loaded.Name.Equals(newName))
                    {
                        return loaded;
                    }
                    return (FamilySymbol)loaded.Duplicate(newName);
                }
            }
            return null;
        }

        /// <summary>
        /// Loads "&lt;rfapath&gt;/&lt;name&gt;.rfa" and reports success. The symbol name to search
        /// for afterwards is always the name passed in.
        /// </summary>
        private static bool TryLoadFamily(Document _document, string rfapath, string name, out string newName)
        {
            string familyPath = name + ".rfa";
            newName = name;
            if (LoadFamily(_document, Path.Combine(rfapath, familyPath)) == Result.Succeeded)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns Failed only when the file does not exist. If Document.LoadFamily returns false,
        /// for example because the family is already in the document, the method still regenerates
        /// and returns Succeeded.
        /// </summary>
        private static Result LoadFamily(Document _document, string familyPath)
        {
            if (!File.Exists(familyPath))
            {
                return Result.Failed;
            }
            if (_document.LoadFamily(familyPath, out Family family))
            {
                IEnumerable<FamilySymbol> symbols = from x in family.GetFamilySymbolIds().Select(x => _document.GetElement(x)).Cast<FamilySymbol>()
                                                       select x;
                // Each loaded family gets a symbol named after the family itself, duplicated from
                // its first symbol when missing; family "U36" with only "Type 1" gains a "U36"
                // type. This is what FindSymbol's search by name relies on.
                if (!symbols.Any(x => x.Name == family.Name))
                {
                    symbols.First().Duplicate(family.Name);
                }
            }
            _document.Regenerate();
            return Result.Succeeded;
        }

        /// <summary>
        /// Writes the report of walls, beams and insulation to path. It returns 1 on success, 0
        /// when an existing file at path cannot be deleted, 2 when both the wall and beam
        /// collections are null, 3 when the XLS export throws and 4 when the PDF export throws.
        /// RaportType.CSV matches neither branch, so it writes nothing and still returns 1.
        /// </summary>
        public static int LandarexRaport(ExternalCommandData commandData, RaportType raportType, string path, string apppath)
        {
            // An existing file is deleted first. If the deletion fails, the user sees a message
            // box and nothing is generated.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch
                {
                    System.Windows.MessageBox.Show("Brak dostępu do wskazanego pliku.");
                    return 0;
                }
            }
            ArrayList walls = RaportClass.RaportWalls(commandData);
            List<RaportClass.BeamRaportItem> beams = RaportClass.RaportBeams(commandData);
            List<RaportClass.InsulationRaportItem> insulation = RaportClass.RaportInsulation(commandData);
            // Insulation is not part of this check, and the report goes ahead when only one of
            // walls or beams is null.
            if (walls == null && beams == null)
            {
                System.Windows.MessageBox.Show("Nie znaleziono produktow LANDAREX do zestawień.");
                return 2;
            }
            try
            {
                if (raportType == RaportType.XLS)
                {
                    // The workbook is built from slbt_qt_template.xlsx in apppath.
                    RaportClass.ExcellRaport(walls, beams, insulation, Path.Combine(apppath, "slbt_qt_template.xlsx"), path);
                }
            }
            catch (Exception)
            {
                return 3;
            }
            try
            {
                if (raportType == RaportType.PDF)
                {
                    RaportClass.PDFRaport(walls, beams, insulation, apppath, path);
                }
            }
            catch (Exception)
            {
                return 4;
            }
            return 1;
        }

        /// <summary>
        /// Returns how many display units one internal unit holds, so callers divide a display
        /// value by it to get the internal value. Internal lengths are in feet, so millimetres give
        /// 304.8 and 250 mm becomes 250 / 304.8 ≈ 0.82 ft. Percentage gives 100, so 25 becomes
        /// 0.25. Any display unit not listed, including every numeric value without a case, returns
        /// 1.0 and leaves the value unchanged. Only a multiplying factor is returned, never an
        /// offset.
        /// </summary>
        public static double ImperialDutRatio(DisplayUnitType dut)
        {
            switch (dut)
            {
                case DisplayUnitType.DUT_ACRES:
                    return 2.29568411386593E-05;
                case DisplayUnitType.DUT_AMPERES:
                    return 1.0;
                case DisplayUnitType.DUT_ATMOSPHERES:
                    return 3.23793722675857E-05;
                case DisplayUnitType.DUT_BARS:
                    return 3.28083989501312E-05;
                case DisplayUnitType.DUT_BRITISH_THERMAL_UNITS:
                    return 8.80550918411529E-05;
                case DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR:
                    return 0.316998330628151;
                case DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_SECOND:
                    return 8.80550918411529E-05;
                case DisplayUnitType.DUT_CALORIES:
                    return 0.0221895098882201;
                case DisplayUnitType.DUT_CALORIES_PER_SECOND:
                    return 0.0221895098882201;
                case DisplayUnitType.DUT_CANDELAS:
                    return 1.0;
                case DisplayUnitType.DUT_CANDELAS_PER_SQUARE_METER:
                    return 10.7639104167097;
                case DisplayUnitType.DUT_CANDLEPOWER:
                    return 1.0;
                case DisplayUnitType.DUT_CELSIUS:
                    return 1.0;
                case DisplayUnitType.DUT_CENTIMETERS:
                    return 30.48;
                case DisplayUnitType.DUT_CENTIMETERS_PER_MINUTE:
                    return 1828.8;
                // Cases written as numbers match enum members by their integer value. A number
                // with no case here, such as 189, falls to the default.
                case (DisplayUnitType)131:
                    return 3280.83989501312;
                case DisplayUnitType.DUT_CUBIC_CENTIMETERS:
                    return 28316.846592;
                case DisplayUnitType.DUT_CUBIC_FEET:
                    return 1.0;
                case (DisplayUnitType)124:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE:
                    return 60.0;
                case DisplayUnitType.DUT_CUBIC_INCHES:
                    return 1728.0;
                case DisplayUnitType.DUT_CUBIC_METERS:
                    return 0.028316846592;
                case DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR:
                    return 101.9406477312;
                case (DisplayUnitType)123:
                    return 92.90304;
                case DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND:
                    return 0.028316846592;
                case DisplayUnitType.DUT_CUBIC_MILLIMETERS:
                    return 28316846.592;
                case DisplayUnitType.DUT_CUBIC_YARDS:
                    return 0.037037037037037;
                case DisplayUnitType.DUT_CYCLES_PER_SECOND:
                    return 1.0;
                case (DisplayUnitType)88:
                    return 0.03048;
                case (DisplayUnitType)96:
                    return 0.1;
                case (DisplayUnitType)104:
                    return 0.328083989501312;
                case (DisplayUnitType)112:
                    return 0.009290304;
                case (DisplayUnitType)140:
                    return 0.03048;
                // 57.2957795 is 180/π, so 90 degrees becomes 90 / 57.2958 ≈ 1.5708 internal
                // radians.
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                    return 57.2957795130823;
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    return 1.0;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    return 12.0;
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES:
                    return 57.2957795130823;
                case DisplayUnitType.DUT_FAHRENHEIT:
                    return 1.8;
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    return 1.0;
                case (DisplayUnitType)128:
                    return 0.00109764531546318;
                case (DisplayUnitType)127:
                    return 0.109761336731934;
                case (DisplayUnitType)120:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_FEET_PER_MINUTE:
                    return 60.0;
                case (DisplayUnitType)132:
                    return 1.0;
                case DisplayUnitType.DUT_FIXED:
                    return 1.0;
                case DisplayUnitType.DUT_FOOTCANDLES:
                    return 1.0000000387136;
                case DisplayUnitType.DUT_FOOTLAMBERTS:
                    return 3.1415927449471;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    return 12.0;
                case DisplayUnitType.DUT_GALLONS_US:
                    return 7.48051905367236;
                case DisplayUnitType.DUT_GALLONS_US_PER_HOUR:
                    return 26929.8685932205;
                case DisplayUnitType.DUT_GALLONS_US_PER_MINUTE:
                    return 448.831143220342;
                case DisplayUnitType.DUT_GENERAL:
                    return 1.0;
                case DisplayUnitType.DUT_HECTARES:
                    return 9.290304E-06;
                case DisplayUnitType.DUT_HERTZ:
                    return 1.0;
                case DisplayUnitType.DUT_HORSEPOWER:
                    return 0.00012458502883053;
                case DisplayUnitType.DUT_INCHES_OF_MERCURY:
                    return 0.000968831370233344;
                case DisplayUnitType.DUT_INCHES_OF_WATER:
                    return 0.0131845358262865;
                case DisplayUnitType.DUT_INCHES_OF_WATER_PER_100FT:
                    return 1.31845358262865;
                case (DisplayUnitType)138:
                    return 1.0;
                case (DisplayUnitType)137:
                    return 0.555555555555556;
                case (DisplayUnitType)125:
                    return 3280.83989501312;
                case (DisplayUnitType)126:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_JOULES:
                    return 0.09290304;
                case DisplayUnitType.DUT_KELVIN:
                    return 1.0;
                case DisplayUnitType.DUT_KILOAMPERES:
                    return 0.001;
                case DisplayUnitType.DUT_KILOCALORIES:
                    return 2.21895098882201E-05;
                case DisplayUnitType.DUT_KILOCALORIES_PER_SECOND:
                    return 2.21895098882201E-05;
                case (DisplayUnitType)92:
                    return 0.0310810655372411;
                case (DisplayUnitType)100:
                    return 0.101971999794098;
                case (DisplayUnitType)108:
                    return 0.334553805098747;
                case DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER:
                    return 35.3146667214886;
                case (DisplayUnitType)116:
                    return 0.00947350877575109;
                case (DisplayUnitType)144:
                    return 0.0310810655372411;
                case (DisplayUnitType)89:
                    return 0.0003048;
                case (DisplayUnitType)134:
                    return 0.0107639104167097;
                case (DisplayUnitType)97:
                    return 0.001;
                case (DisplayUnitType)105:
                    return 0.00328083989501312;
                case (DisplayUnitType)113:
                    return 9.290304E-05;
                case (DisplayUnitType)151:
                    return 9.290304E-05;
                case (DisplayUnitType)153:
                    return 0.0003048;
                case (DisplayUnitType)141:
                    return 0.0003048;
                case DisplayUnitType.DUT_KILOPASCALS:
                    return 0.00328083989501312;
                case DisplayUnitType.DUT_KILOVOLTS:
                    return 9.290304E-05;
                case DisplayUnitType.DUT_KILOVOLT_AMPERES:
                    return 9.290304E-05;
                case DisplayUnitType.DUT_KILOWATTS:
                    return 9.290304E-05;
                case DisplayUnitType.DUT_KILOWATT_HOURS:
                    return 2.58064E-08;
                case (DisplayUnitType)91:
                    return 0.224808943099711;
                case (DisplayUnitType)149:
                    return 6.85217658567918E-05;
                case (DisplayUnitType)136:
                    return 3.96537996856434E-08;
                case (DisplayUnitType)99:
                    return 6.85217658567918E-05;
                case (DisplayUnitType)148:
                    return 5.71014715473265E-06;
                case (DisplayUnitType)107:
                    return 6.85217658567918E-05;
                case (DisplayUnitType)133:
                    return 4.75845596227721E-07;
                case (DisplayUnitType)115:
                    return 6.85217658567918E-05;
                case (DisplayUnitType)150:
                    return 2.08854342331501E-05;
                case (DisplayUnitType)152:
                    return 2.08854342331501E-05;
                case (DisplayUnitType)143:
                    return 6.85217658567918E-05;
                case DisplayUnitType.DUT_LITERS:
                    return 28.316846592;
                case DisplayUnitType.DUT_LITERS_PER_SECOND:
                    return 28.316846592;
                case DisplayUnitType.DUT_LUMENS:
                    return 1.0;
                case DisplayUnitType.DUT_LUX:
                    return 10.7639104167097;
                case (DisplayUnitType)90:
                    return 3.048E-07;
                case (DisplayUnitType)98:
                    return 1E-06;
                case (DisplayUnitType)106:
                    return 3.28083989501312E-06;
                case (DisplayUnitType)114:
                    return 9.290304E-08;
                case (DisplayUnitType)142:
                    return 3.048E-07;
                case DisplayUnitType.DUT_MEGAPASCALS:
                    return 3.28083989501312E-06;
                case DisplayUnitType.DUT_METERS:
                    return 0.3048;
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    return 0.3048;
                case (DisplayUnitType)119:
                    return 1000.0;
                case DisplayUnitType.DUT_METERS_PER_SECOND:
                    return 0.3048;
                case DisplayUnitType.DUT_MILLIAMPERES:
                    return 1000.0;
                case DisplayUnitType.DUT_MILLIMETERS:
                    return 304.8;
                case DisplayUnitType.DUT_MILLIMETERS_OF_MERCURY:
                    return 0.0246083170946002;
                case DisplayUnitType.DUT_MILLIVOLTS:
                    return 92.90304;
                case (DisplayUnitType)87:
                    return 0.3048;
                case (DisplayUnitType)95:
                    return 1.0;
                case (DisplayUnitType)103:
                    return 3.28083989501312;
                case (DisplayUnitType)111:
                    return 0.09290304;
                case (DisplayUnitType)139:
                    return 0.3048;
                case DisplayUnitType.DUT_PASCALS:
                    return 3.28083989501312;
                case DisplayUnitType.DUT_PASCALS_PER_METER:
                    return 10.7639104167097;
                case (DisplayUnitType)129:
                    return 3.28083989501312;
                case DisplayUnitType.DUT_PERCENTAGE:
                    return 100.0;
                case (DisplayUnitType)94:
                    return 224.80894309971;
                case (DisplayUnitType)135:
                    return 0.0685217658567918;
                case (DisplayUnitType)102:
                    return 0.0685217658567918;
                case (DisplayUnitType)110:
                    return 0.0685217658567917;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_INCH:
                    return 0.000475845616460903;
                case DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_FOOT:
                    return 2.20462262184878;
                case DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_INCH:
                    return 0.00127582327653286;
                case (DisplayUnitType)147:
                    return 7936.64143865559;
                case (DisplayUnitType)130:
                    return 2.20462262184878;
                case (DisplayUnitType)191:
                    return 2.20462262184878;
                case (DisplayUnitType)118:
                    return 0.0685217658567918;
                case (DisplayUnitType)146:
                    return 0.0685217658567918;
                case DisplayUnitType.DUT_RANKINE:
                    return 1.8;
                case DisplayUnitType.DUT_SQUARE_CENTIMETERS:
                    return 929.0304;
                case DisplayUnitType.DUT_SQUARE_FEET:
                    return 1.0;
                case (DisplayUnitType)122:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_SQUARE_INCHES:
                    return 144.0;
                case DisplayUnitType.DUT_SQUARE_METERS:
                    return 0.09290304;
                case (DisplayUnitType)121:
                    return 304.8;
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS:
                    return 92903.04;
                case DisplayUnitType.DUT_THERMS:
                    return 8.80547457016663E-10;
                case (DisplayUnitType)93:
                    return 3.10810655372411E-05;
                case (DisplayUnitType)101:
                    return 0.000101971999794098;
                case (DisplayUnitType)109:
                    return 0.000334553805098747;
                case (DisplayUnitType)117:
                    return 9.47350877575109E-06;
                case (DisplayUnitType)145:
                    return 3.10810655372411E-05;
                case DisplayUnitType.DUT_VOLTS:
                    return 0.09290304;
                case DisplayUnitType.DUT_VOLT_AMPERES:
                    return 0.09290304;
                case DisplayUnitType.DUT_WATTS:
                    return 0.09290304;
                case DisplayUnitType.DUT_WATTS_PER_SQUARE_FOOT:
                    return 0.09290304;
                case DisplayUnitType.DUT_WATTS_PER_SQUARE_METER:
                    return 1.0;
                // Unknown units pass through unchanged, with a ratio of 1.0.
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// LandarexRaport produces output only for PDF and XLS; CSV matches neither of its
        /// branches.
        /// </summary>
        public enum RaportType
        {
            CSV,
            PDF,
            XLS
        }

        /// <summary>
        /// Carries the data for one hole from Addbeam into Insertbeam. Wall, hole, lines, structure
        /// and angle are set once per hole, while Currentbeam and beamNumber are overwritten for
        /// each beam in the set.
        /// </summary>
        private class AddbeamParameters
        {
            public Wall Wall { get; set; }

            public HoleType hole { get; set; }

            public BeamType Currentbeam { get; set; }

            public int beamNumber { get; set; }

            public Line CoreCenter { get; set; }

            public Line WallCenter { get; set; }

            public Extensions.WallStructure WallStructure { get; set; }

            public double Angle { get; set; }
        }

        /// <summary>
        /// Handles the failures raised when a transaction commits. It records the description and
        /// severity of the last message it examined. It resolves the column-inside-wall warning by
        /// deleting elements, deletes every other warning, and requests a rollback when any message
        /// is not a warning.
        /// </summary>
        public class FailureHandler : IFailuresPreprocessor
        {
            public string ErrorMessage { get; set; }

            public string ErrorSeverity { get; set; }

            public FailureHandler()
            {
                ErrorMessage = "";
                ErrorSeverity = "";
            }

            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();
                {
                    foreach (FailureMessageAccessor item in failureMessages)
                    {
                        FailureDefinitionId failureDefinitionId = item.GetFailureDefinitionId();
                        try
                        {
                            // These properties are overwritten for each message, so after
                            // processing they describe the last message looked at.
                            ErrorMessage = item.GetDescriptionText();
                        }
                        catch
                        {
                            ErrorMessage = "Unknown Error";
                        }
                        try
                        {
                            FailureSeverity severity = item.GetSeverity();
                            ErrorSeverity = severity.ToString();
                            if (severity == FailureSeverity.Warning)
                            {
                                // When deletion is a permitted resolution for this warning, it is
                                // chosen and ResolveFailures is applied to the whole message list.
                                // Processing then stops and the commit goes ahead at once.
                                if (BuiltInFailures.ColumnInsideWallFailures.ColumnInsideWall == failureDefinitionId && failuresAccessor.IsFailureResolutionPermitted(item, FailureResolutionType.DeleteElements))
                                {
                                    item.SetCurrentResolutionType(FailureResolutionType.DeleteElements);
                                    failuresAccessor.ResolveFailures(failureMessages);
                                    return FailureProcessingResult.ProceedWithCommit;
                                }
                                // Any other warning is removed, so it never reaches the user.
                                failuresAccessor.DeleteWarning(item);
                            }
                            else
                            {
                                // Any severity other than Warning rolls back the commit being
                                // processed. In Addbeam that covers only the changes since
                                // Insertbeam's last commit, so earlier beams remain.
                                return FailureProcessingResult.ProceedWithRollBack;
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Continue is reached after every message has been deleted, or skipped because
                    // an exception was swallowed.
                    return FailureProcessingResult.Continue;
                }
            }
        }
    }
}
