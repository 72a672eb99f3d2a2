/*
 * A node of the installed catalogue tree, built from a ClassDefinitions Group or Subgroup. Tags,
 * the words of a catalogue name that begin with "-", go into Taglist and Name keeps the other
 * words. The node keeps the data it came from, so Cast gives back the Subgroup with its original
 * names and ids, and a node built from that Subgroup is the same node again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClassDefinitions;

namespace Landarex
{
    public class DbNode
    {
        readonly Subgroup source;

        /// <summary>An empty node: no name, no parameters, no subgroups.</summary>
        public DbNode() : this(new Subgroup())
        {
        }

        /// <summary>A top-level group becomes a node whose own group id is its id.</summary>
        public DbNode(Group group) : this(new Subgroup { GroupId = group.Id, Id = group.Id, Name = group.Name, Description = group.Description, Version = group.Version, Parameters = group.Parameters, Subgroups = group.Subgroups })
        {
        }

        public DbNode(Subgroup subgroup)
        {
            source = subgroup;
            Name = SplitTags(subgroup.Name, Taglist);
            Parameters = subgroup.Parameters.Select(p => new Parameter(p)).ToList();
            Subgroups = subgroup.Subgroups.Select(s => new DbNode(s)).ToList();
        }

        /// <summary>The catalogue name without its tags.</summary>
        public string Name { get; }

        /// <summary>The tags of the catalogue name, each keyed by itself, e.g. "-h".</summary>
        public Dictionary<string, string> Taglist { get; } = new Dictionary<string, string>();

        public List<Parameter> Parameters { get; }

        public List<DbNode> Subgroups { get; }

        /// <summary>A leaf is a node without subgroups; a leaf gives itself.</summary>
        public List<DbNode> FindLeafs()
        {
            return Subgroups.Count == 0 ? new List<DbNode> { this } : Subgroups.SelectMany(s => s.FindLeafs()).ToList();
        }

        /// <summary>The leaves of node; no node gives no leaves.</summary>
        public static List<DbNode> FindLeafs(DbNode node)
        {
            return node?.FindLeafs() ?? new List<DbNode>();
        }

        /// <summary>The Subgroup this node came from, with its original names and ids.</summary>
        public Subgroup Cast()
        {
            var subgroup = new Subgroup { GroupId = source.GroupId, Id = source.Id, ParentId = source.ParentId, Name = source.Name, Description = source.Description, Version = source.Version };
            subgroup.Parameters.AddRange(Parameters.Select(p => p.Cast()));
            subgroup.Subgroups.AddRange(Subgroups.Select(s => s.Cast()));
            return subgroup;
        }

        /// <summary>The node's parameters as ClassDefinitions.Param objects, in their order.</summary>
        public ArrayList CastParamsToArray()
        {
            return new ArrayList(Parameters.Select(p => p.Cast()).ToList());
        }

        /// <summary>
        /// Puts every word of name that begins with "-" into taglist and gives the other words
        /// joined by single spaces.
        /// </summary>
        internal static string SplitTags(string name, Dictionary<string, string> taglist)
        {
            if (name == null)
            {
                return null;
            }
            var words = new List<string>();
            foreach (string word in name.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                if (word.StartsWith("-"))
                {
                    taglist[word] = word;
                }
                else
                {
                    words.Add(word);
                }
            }
            return string.Join(" ", words);
        }
    }
}
