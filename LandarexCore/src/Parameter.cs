/*
 * One catalogue parameter of a DbNode, built from a ClassDefinitions Param. Name is the name
 * without its tags; Cast gives the Param back with its original name and id.
 */
using System.Collections.Generic;
using ClassDefinitions;

namespace Landarex
{
    public class Parameter
    {
        readonly Param source;

        public Parameter(Param param)
        {
            source = param;
            Name = DbNode.SplitTags(param.Name, Taglist);
        }

        public string Name { get; }

        public string Value => source.Value;

        /// <summary>The tags of the parameter name, each keyed by itself, e.g. "-conduct".</summary>
        public Dictionary<string, string> Taglist { get; } = new Dictionary<string, string>();

        public int RevitGroupId => source.RevitGroupId;

        public Param Cast()
        {
            return new Param { ParameterId = source.ParameterId, Name = source.Name, Value = source.Value, Type = source.Type, RevitGroupId = source.RevitGroupId, InstanceType = source.InstanceType, SubgroupId = source.SubgroupId };
        }
    }
}
