/*
 * Stand-in for Revit's parameters, shared parameter files and parameter bindings. A shared
 * parameter file is read in Revit's public tab-separated text format:
 *     *GROUP  ID  NAME                       (header lines start with '*'; '#' lines are comments)
 *     GROUP   1   Landarex
 *     *PARAM  GUID  NAME  DATATYPE  DATACATEGORY  GROUP  VISIBLE ...
 *     PARAM   8a714645-...  SLBT_BeamType  TEXT  (blank)  1  1 ...
 * DATATYPE gives the storage: TEXT and URL are strings, INTEGER and YESNO integers, MATERIAL an
 * element id, anything else a double in internal units (LENGTH displays mm, AREA m², VOLUME m³).
 * A binding gives every element of its categories the parameter: a type binding the types, an
 * instance binding the other elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Parameter : APIObject
    {
        internal ExternalDefinition Definition;
        internal BuiltInParameter? BuiltIn;
        readonly bool readOnly;
        internal object value;

        internal Parameter(ExternalDefinition definition, object value = null, bool readOnly = false)
        {
            Definition = definition;
            this.value = value;
            this.readOnly = readOnly;
        }

        public override bool IsReadOnly => readOnly;

        public StorageType StorageType => Definition.DataType switch
        {
            "TEXT" or "URL" => StorageType.String,
            "INTEGER" or "YESNO" => StorageType.Integer,
            "MATERIAL" => StorageType.ElementId,
            _ => StorageType.Double,
        };

        public DisplayUnitType DisplayUnitType => Definition.DataType switch
        {
            "LENGTH" => DisplayUnitType.DUT_MILLIMETERS,
            "AREA" => DisplayUnitType.DUT_SQUARE_METERS,
            "VOLUME" => DisplayUnitType.DUT_CUBIC_METERS,
            _ => DisplayUnitType.DUT_GENERAL,
        };

        public bool Set(string value) => Store(StorageType.String, value);
        public bool Set(double value) => StorageType == StorageType.Integer ? Store(StorageType.Integer, (int)Math.Round(value)) : Store(StorageType.Double, value);
        public bool Set(int value) => Store(StorageType.Integer, value);
        public bool Set(ElementId value) => Store(StorageType.ElementId, value);

        bool Store(StorageType type, object value)
        {
            if (readOnly || type != StorageType) return false;
            this.value = value;
            return true;
        }

        public string AsString() => value as string;
        public double AsDouble() => value is double d ? d : 0;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;

        internal Parameter Copy() => (Parameter)MemberwiseClone();
    }

    public class Definition
    {
        public string Name { get; internal set; }
    }

    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; }
        internal string DataType;

        internal ExternalDefinition(Guid guid, string name, string dataType) { GUID = guid; Name = name; DataType = dataType; }
    }

    public class Definitions : List<Definition> { }

    public class DefinitionGroup
    {
        public string Name { get; internal set; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class DefinitionGroups : List<DefinitionGroup> { }

    public class DefinitionFile
    {
        public DefinitionGroups Groups { get; } = new DefinitionGroups();

        internal static DefinitionFile Read(string path)
        {
            var file = new DefinitionFile();
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split('\t')))
            {
                if (f[0] == "GROUP")
                    file.Groups.Add(groups[f[1]] = new DefinitionGroup { Name = f[2] });
                else if (f[0] == "PARAM")
                    groups[f[5]].Definitions.Add(new ExternalDefinition(new Guid(f[1]), f[2], f[3]));
            }
            return file;
        }
    }

    public class Binding
    {
        internal CategorySet Categories;
    }

    public class InstanceBinding : Binding { }

    public class TypeBinding : Binding { }

    public class BindingMap
    {
        internal List<(ExternalDefinition definition, Binding binding)> bindings = new List<(ExternalDefinition, Binding)>();

        /// <summary>Binds the definition; false, leaving the map unchanged, when it is already bound.</summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            var definition = (ExternalDefinition)key;
            if (bindings.Any(b => b.definition.GUID == definition.GUID)) return false;
            bindings.Add((definition, item));
            return true;
        }

        internal IEnumerable<ExternalDefinition> DefinitionsFor(Element element) =>
            from b in bindings
            where (b.binding is TypeBinding) == (element is ElementType)
                && element.Category is BuiltInCategory category && b.binding.Categories.categories.Contains(category)
            select b.definition;
    }
}
