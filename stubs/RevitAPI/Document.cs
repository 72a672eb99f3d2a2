/*
 * Stand-in for Revit's document, application and creation classes: a Document is an in-memory
 * list of elements with ids, read from and saved to the plain model file format (ModelFile.cs).
 * Only the members the add-in and CyveVik call, plus what the stand-in host needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        internal SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal List<FailureMessageAccessor> failures = new List<FailureMessageAccessor>();
        internal Transaction openTransaction;

        internal Document(ApplicationServices.Application application) { Application = application; }

        public ApplicationServices.Application Application { get; }
        public Creation.Document Create => new Creation.Document(this);
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; internal set; } = new BindingMap();

        internal IEnumerable<Element> Elements => elements.Values.ToList();

        int lastId;

        /// <summary>Adds the element with the given id, or the next unused one; ids are never reused.</summary>
        internal T Add<T>(T element, int id = 0) where T : Element
        {
            id = id > 0 ? id : lastId + 1;
            lastId = Math.Max(lastId, id);
            element.Id = new ElementId(id);
            element.Document = this;
            elements[id] = element;
            return element;
        }

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out Element e) ? e : null;

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.Where(id => elements.Remove(id.IntegerValue)).ToList();

        public void Regenerate() { }

        /// <summary>An in-memory document holds no file open, so closing it releases nothing.</summary>
        public bool Close(bool saveModified) => true;

        /// <summary>
        /// Loads the family file as a structural framing (lintel) family placed along a curve, named
        /// after the file, with one type of the same name. The file's content is not read. False
        /// when a family of that name is already loaded.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            string name = Path.GetFileNameWithoutExtension(filename.Replace('\\', '/'));
            family = null;
            if (!File.Exists(filename) || Elements.OfType<Family>().Any(f => f.Name == name)) return false;
            family = Add(new Family { Name = name, category = BuiltInCategory.OST_StructuralFraming, FamilyPlacementType = FamilyPlacementType.CurveDrivenStructural });
            Add(new FamilySymbol { Name = name, Family = family });
            return true;
        }

        /// <summary>Writes the model file (ModelFile.cs).</summary>
        public bool SaveAs(string filepath)
        {
            ModelFile.Write(this, filepath);
            return true;
        }

        /// <summary>Posts a failure for the open transaction's failure preprocessor to handle at commit.</summary>
        public void PostFailure(FailureMessageAccessor failure) => failures.Add(failure);
    }

    public class CopyPasteOptions { }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Copies the elements into the destination and gives the new ids. A type or material the
        /// destination already has by name is used instead of a copy; a wall type's layer materials
        /// come along the same way.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options) =>
            elementsToCopy.Select(id => CopyElement(sourceDocument.GetElement(id), destinationDocument).Id).ToList();

        static Element CopyElement(Element element, Document destination)
        {
            Element existing = destination.Elements.FirstOrDefault(e => e.GetType() == element.GetType() && e.Name == element.Name);
            if (existing != null && (element is ElementType || element is Material)) return existing;
            Element copy = element.Copy();
            if (copy is HostObjAttributes type && type.structure != null)
            {
                var layers = type.structure.GetLayers();
                foreach (var layer in layers.Where(l => l.MaterialId != null && element.Document.GetElement(l.MaterialId) != null))
                    layer.MaterialId = CopyElement(element.Document.GetElement(layer.MaterialId), destination).Id;
                type.structure.SetLayers(layers);
            }
            return destination.Add(copy);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public class Application
    {
        public string SharedParametersFilename { get; set; }
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>Reads a model file (ModelFile.cs) into a new document.</summary>
        public Document OpenDocumentFile(string filename) => ModelFile.Read(this, filename);

        /// <summary>The shared parameter file SharedParametersFilename names, or null when none is set or it is missing.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename) ? null : DefinitionFile.Read(SharedParametersFilename);
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding { Categories = categorySet };
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding { Categories = categorySet };
    }

    public class Document
    {
        readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }

        /// <summary>An instance placed along the curve, on the level; as in Revit, the symbol must be active.</summary>
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) => !symbol.IsActive
            ? throw new ArgumentException("The symbol is not active.") : document.Add(new FamilyInstance { Symbol = symbol, Name = symbol.Name, Location = new LocationCurve { Curve = curve }, LevelId = level?.Id ?? ElementId.InvalidElementId });

        /// <summary>An instance placed at the point, hosted by host; as in Revit, the symbol must be active.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) => !symbol.IsActive
            ? throw new ArgumentException("The symbol is not active.") : document.Add(new FamilyInstance { Symbol = symbol, Name = symbol.Name, Location = new LocationPoint { Point = location }, Host = host, LevelId = host?.LevelId ?? ElementId.InvalidElementId });
    }
}
