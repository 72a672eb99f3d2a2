/*
 * Stand-in for Revit's element classes: an element is a plain object with an id, a name, a
 * category, a location and a list of parameters, held by an in-memory Document (Document.cs).
 * Only the members the add-in and CyveVik call, plus what the stand-in itself needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class APIObject
    {
        public virtual bool IsReadOnly => false;
    }

    public class ElementId
    {
        public int IntegerValue { get; }

        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInParameter parameterId) { IntegerValue = (int)parameterId; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; internal set; }
        public Document Document { get; internal set; }
        public Location Location { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        /// <summary>The model has one phase, id 0; an element not demolished has the invalid id.</summary>
        public ElementId CreatedPhaseId => new ElementId(0);
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
        internal List<Parameter> parameters = new List<Parameter>();

        /// <summary>The element's category, or null for materials, levels and families.</summary>
        internal virtual BuiltInCategory? Category => null;

        public bool HasPhases() => this is Instance || this is HostObject;
        public bool ArePhasesModifiable() => HasPhases();

        /// <summary>The elements whose geometry depends on this one: a host's inserts, and an insert's host, whose cut it makes.</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => e is FamilyInstance fi && fi.Host == this || this is FamilyInstance own && own.Host == e)
                .Where(e => filter == null || filter.Passes(e)).Select(e => e.Id).ToList();

        /// <summary>A shared parameter the element holds, or one it gets from a binding of its category.</summary>
        public Parameter get_Parameter(Guid guid) => Find(p => p.Definition.GUID == guid);

        public Parameter LookupParameter(string name) => Find(p => p.Definition.Name == name);

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (parameterId == BuiltInParameter.ALL_MODEL_TYPE_NAME)
            {
                string typeName = this is ElementType ? Name : (this as FamilyInstance)?.Symbol.Name;
                return typeName == null ? null : new Parameter(new ExternalDefinition(Guid.Empty, "Type Name", "TEXT"), typeName, true);
            }
            return parameters.FirstOrDefault(p => p.BuiltIn == parameterId);
        }

        Parameter Find(Func<Parameter, bool> match)
        {
            Parameter parameter = parameters.FirstOrDefault(p => p.BuiltIn == null && match(p));
            if (parameter == null && Document != null)
            {
                ExternalDefinition definition = Document.ParameterBindings.DefinitionsFor(this).FirstOrDefault(d => match(new Parameter(d)));
                if (definition != null)
                {
                    parameters.Add(parameter = new Parameter(definition));
                }
            }
            return parameter;
        }

        public virtual GeometryElement get_Geometry(Options options) => new GeometryElement();

        public ElementId ChangeTypeId(ElementId typeId)
        {
            if (this is Wall wall) wall.WallType = (WallType)Document.GetElement(typeId);
            return Id;
        }

        /// <summary>A copy with its own parameters and location, for Duplicate, CopyElements and rollback.</summary>
        internal virtual Element Copy()
        {
            var copy = (Element)MemberwiseClone();
            copy.parameters = parameters.Select(p => p.Copy()).ToList();
            copy.Location = Location is LocationPoint point ? new LocationPoint { Point = point.Point }
                : Location is LocationCurve curve ? new LocationCurve { Curve = curve.Curve } : Location;
            return copy;
        }
    }

    public class ElementType : Element
    {
        /// <summary>A new type of the same kind with the given name and a copy of this type's values.</summary>
        public ElementType Duplicate(string name)
        {
            var copy = (ElementType)Copy();
            copy.Name = name;
            Document.Add(copy);
            return copy;
        }
    }

    public class HostObjAttributes : ElementType
    {
        internal CompoundStructure structure;

        public CompoundStructure GetCompoundStructure() => structure?.Copy();
        public void SetCompoundStructure(CompoundStructure structure) => this.structure = structure.Copy();

        internal override Element Copy()
        {
            var copy = (HostObjAttributes)base.Copy();
            copy.structure = structure?.Copy();
            return copy;
        }
    }

    public class WallType : HostObjAttributes
    {
        public WallFunction Function { get; internal set; }
        internal override BuiltInCategory? Category => BuiltInCategory.OST_Walls;
    }

    public class HostObject : Element
    {
        /// <summary>The ids of the doors, windows and (with addRectOpenings) openings this element hosts.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document.Elements.Where(e => e is FamilyInstance fi && fi.Host == this || addRectOpenings && e is Opening o && o.Host == this)
                .Select(e => e.Id).ToList();
    }

    /// <summary>A straight wall: its location line is the wall's centre line, its base at z = 0.</summary>
    public class Wall : HostObject
    {
        public WallType WallType { get; internal set; }
        internal double height;
        internal override BuiltInCategory? Category => BuiltInCategory.OST_Walls;

        internal Line Line => (Line)((LocationCurve)Location).Curve;

        /// <summary>The wall's thickness: the sum of its type's layers.</summary>
        public double Width => WallType.GetCompoundStructure()?.GetLayers().Sum(l => l.Width) ?? 0;

        /// <summary>The exterior side: the wall's direction turned clockwise in plan.</summary>
        public XYZ Orientation => new XYZ(Line.Direction.Y, -Line.Direction.X, 0);

        /// <summary>One box: the wall's length, thickness and height.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            XYZ side = Orientation * (Width / 2), up = new XYZ(0, 0, height);
            var solid = new Solid();
            foreach (XYZ end in new[] { Line.GetEndPoint(0), Line.GetEndPoint(1) })
                foreach (XYZ p in new[] { end + side, end - side })
                    solid.corners.AddRange(new[] { p, p + up });
            var geometry = new GeometryElement();
            geometry.objects.Add(solid);
            return geometry;
        }
    }

    public class Instance : Element
    {
        /// <summary>Origin at the location; X along the host wall, or along the curve, else the project's X.</summary>
        public Transform GetTotalTransform()
        {
            XYZ origin = (Location as LocationPoint)?.Point ?? (Location as LocationCurve)?.Curve.GetEndPoint(0) ?? XYZ.Zero;
            XYZ x = ((this as FamilyInstance)?.Host as Wall)?.Line.Direction ?? ((Location as LocationCurve)?.Curve as Line)?.Direction ?? XYZ.BasisX;
            x = new XYZ(x.X, x.Y, 0).Normalize();
            return new Transform { Origin = origin, BasisX = x, BasisY = XYZ.BasisZ.CrossProduct(x), BasisZ = XYZ.BasisZ };
        }
    }

    public class FamilyInstance : Instance
    {
        public Element Host { get; internal set; }
        public FamilySymbol Symbol { get; internal set; }
        internal override BuiltInCategory? Category => Symbol.Category;
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; internal set; }
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
        internal override BuiltInCategory? Category => Family.category;
    }

    public class Family : Element
    {
        internal BuiltInCategory category;
        public FamilyPlacementType FamilyPlacementType { get; internal set; }

        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public class Material : Element { }

    public class Level : Element { }

    /// <summary>A rectangular wall opening between two opposite corners.</summary>
    public class Opening : Element
    {
        public Element Host { get; internal set; }
        public IList<XYZ> BoundaryRect { get; internal set; }
    }

    public class CompoundStructureLayer
    {
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width; Function = function; MaterialId = materialId;
        }
    }

    /// <summary>Layers listed from the exterior face, as in Revit: the first exterior-shell count are the exterior shell, the last interior-shell count the interior shell, the rest the core.</summary>
    public class CompoundStructure
    {
        List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
        readonly Dictionary<ShellLayerType, int> shells = new Dictionary<ShellLayerType, int> { [ShellLayerType.Interior] = 0, [ShellLayerType.Exterior] = 0 };

        public int LayerCount => layers.Count;
        public IList<CompoundStructureLayer> GetLayers() => layers.Select(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)).ToList();
        public void SetLayers(IList<CompoundStructureLayer> layers) => this.layers = layers.ToList();
        public int GetNumberOfShellLayers(ShellLayerType shellLayerType) => shells[shellLayerType];
        public void SetNumberOfShellLayers(ShellLayerType shellLayerType, int numLayers) => shells[shellLayerType] = numLayers;

        /// <summary>Valid when every layer is thicker than zero and the shells leave at least one core layer.</summary>
        public bool IsValid(Document doc, out IDictionary<int, CompoundStructureError> errMap, out IDictionary<int, int> twoLayerErrorsMap)
        {
            errMap = new Dictionary<int, CompoundStructureError>();
            twoLayerErrorsMap = new Dictionary<int, int>();
            for (int i = 0; i < layers.Count; i++)
                if (!(layers[i].Width > 0)) errMap[i] = CompoundStructureError.LayerWidthNotPositive;
            if (shells.Values.Sum() >= layers.Count) errMap[-1] = CompoundStructureError.NoCoreLayer;
            return errMap.Count == 0;
        }

        internal CompoundStructure Copy()
        {
            var copy = new CompoundStructure { layers = GetLayers().ToList() };
            foreach (var shell in shells) copy.shells[shell.Key] = shell.Value;
            return copy;
        }
    }

    public class Settings
    {
        public Categories Categories => new Categories();
    }

    public class Categories
    {
        public Category this[BuiltInCategory category] => new Category { Id = category };
    }

    public class Category
    {
        internal BuiltInCategory Id;
        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.Settings.Categories[categoryId];
    }

    public class CategorySet
    {
        internal HashSet<BuiltInCategory> categories = new HashSet<BuiltInCategory>();
        public bool Insert(Category category) => categories.Add(category.Id);
    }

    public class ElementSet { }
}
