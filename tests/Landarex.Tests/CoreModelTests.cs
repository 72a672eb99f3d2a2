/*
 * Builds ClassDefinitions catalogue objects in memory and wraps them in DbNode and LayerItem. It
 * then checks what LandarexCore derives from them: a display name split from dash-prefixed tags,
 * the leaves of a group tree, an exact cast back to the source objects, numbers read with either
 * decimal separator, the logging of unreadable numbers, and the Tools sums for U-value and
 * insulation thickness. Between cases only parameter names and values change; the ids are fixed
 * apart from a fresh Guid for each Param.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClassDefinitions;
using Landarex;
using Landarex.Core;
using Newtonsoft.Json;
using Xunit;

namespace Landarex.Tests
{
    /// <summary>LandarexCore's catalogue model and thermal calculations, on nodes built from ClassDefinitions data.</summary>
    public class CoreModelTests
    {
        /// <summary>
        /// Group and subgroup ids are fixed; only the name, which carries the tags, and the text
        /// value change per call.
        /// </summary>
        static Param P(string name, string value) =>
            new Param { ParameterId = Guid.NewGuid(), Name = name, Value = value, RevitGroupId = 901, SubgroupId = 11 };

        static Subgroup Entry(long id, string name, params Param[] parameters)
        {
            var subgroup = new Subgroup { GroupId = 1, Id = id, ParentId = 10, Name = name, Description = "d" + id, Version = 3 };
            // Relies on Subgroup creating its own Parameters list; the tree test adds children
            // through Subgroups the same way.
            subgroup.Parameters.AddRange(parameters);
            return subgroup;
        }

        /// <summary>
        /// One catalogue entry named Silka E24, with a conductivity parameter whose name varies and
        /// a thickness parameter tagged -width, given in millimetres.
        /// </summary>
        static LayerItem Layer(string conductName, string conduct, string width) =>
            new LayerItem(new DbNode(Entry(11, "Silka E24", P(conductName, conduct), P("Grubość -width", width))));

        [Fact]
        public void GroupTreeGivesTaggedLeaves()
        {
            var lintels = Entry(10, "L19");
            lintels.Subgroups.Add(Entry(11, "U23 -h", P("Plik  -rfa -h", @"rfa\U23.rfa")));
            lintels.Subgroups.Add(Entry(12, "L19/120", P("Długość", "120")));
            var group = new Group { Id = 1, Name = "Nadproża -beams", Version = 3 };
            group.Subgroups.Add(lintels);

            // The trailing word -beams is taken off the display name and kept as a tag key, dash
            // included.
            var root = new DbNode(group);
            Assert.Equal("Nadproża", root.Name);
            Assert.Equal(new[] { "-beams" }, root.Taglist.Keys);
            // L19 has children, so only its two subentries come back, in the order they were
            // added.
            List<DbNode> leaves = root.FindLeafs();
            Assert.Equal(new[] { "U23", "L19/120" }, leaves.Select(n => n.Name));
            // the hidden entry
            Assert.True(leaves[0].Taglist.ContainsKey("-h"));
            // A name without a dash-led word, even one containing a slash, gets no tags.
            Assert.Empty(leaves[1].Taglist);
            Parameter rfa = leaves[0].Parameters.Single();
            Assert.Equal("Plik", rfa.Name);
            // The doubled space after Plik leaves no empty tag, and the tags keep their order.
            Assert.Equal(new[] { "-rfa", "-h" }, rfa.Taglist.Keys);
            // The static form returns the node itself when it has no children, and an empty list
            // rather than an exception for null.
            Assert.Same(leaves[1], DbNode.FindLeafs(leaves[1]).Single());
            Assert.Empty(DbNode.FindLeafs(null));
        }

        [Fact]
        public void CastGivesBackTheOriginalSubgroupAndParams()
        {
            // The doubled space and a child whose tag comes first check that casting rebuilds the
            // names exactly, not from the split name and tags.
            Subgroup entry = Entry(11, "U23  -h", P("Lambda -conduct", "0,3"), P("Grubość -width", "120"));
            entry.Subgroups.Add(Entry(12, "-h L19"));
            var node = new DbNode(entry);

            // Comparing JSON text compares every serialised field at once, including the nested
            // child and its parameters.
            Assert.Equal(JsonConvert.SerializeObject(entry), JsonConvert.SerializeObject(node.Cast()));
            Assert.Equal(JsonConvert.SerializeObject(entry.Parameters), JsonConvert.SerializeObject(node.CastParamsToArray()));
            // A second DbNode built from the cast yields the same object again, so the round trip
            // loses nothing.
            Assert.Equal(JsonConvert.SerializeObject(entry), JsonConvert.SerializeObject(new DbNode(node.Cast()).Cast()));
        }

        /// <summary>
        /// Both 0,25 and 0.25 read as 0.25. Width is in millimetres and turned into metres, so 62,5
        /// gives 0.0625. A conductivity name without the -conduct tag is ignored, and conductivity
        /// stays 0.
        /// </summary>
        [Theory]
        [InlineData("Lambda -conduct", "0,25", "250", 0.25, 0.25)]
        [InlineData("Lambda -conduct", "0.25", "62,5", 0.25, 0.0625)]
        [InlineData("Lambda", "0.25", "250", 0, 0.25)]
        public void LayerItemReadsConductAndWidth(string conductName, string conduct, string width, double lambda, double metres)
        {
            LayerItem layer = Layer(conductName, conduct, width);
            Assert.Equal("Silka E24", layer.Name);
            Assert.Equal(lambda, layer.Conductivity, 9);
            Assert.Equal(metres, layer.Thickness, 9);
        }

        [Fact]
        public void BadNumberGivesZeroAndIsLogged()
        {
            // The log file sits under LocalApplicationData; only its last line is checked, so
            // earlier entries do not matter.
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Landarex", "Landarex.log");
            LayerItem layer = Layer("Lambda -conduct", "0,2x", "250");
            Assert.Equal(0, layer.Conductivity);
            Assert.Equal(0.25, layer.Thickness, 9);
            // The line holds a timestamp, the severity, and a message made of the entry name, the
            // parameter's untagged name and the raw text. These are tab-separated and the line
            // ends in a tab for the empty context.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\tError\tSilka E24: Lambda Parse error \(string value '0\.2x'\)\t$", File.ReadLines(log).Last());

            // a context is written on the same line
            EventLog.Message("Adding beam", MessageType.Info, new Exception("line 1\r\nline 2"));
            // The exception's line break becomes a space, so each log entry stays on one line.
            Assert.EndsWith("\tInfo\tAdding beam\tSystem.Exception: line 1 line 2", File.ReadLines(log).Last());
        }

        [Fact]
        public void ToolsGiveTheUValueAndTheInsulationThickness()
        {
            LayerItem block = Layer("Lambda -conduct", "0,25", "250");     // R = 1
            LayerItem plaster = Layer("Lambda -conduct", "0.2", "66");     // R = 0.33
            var layers = new List<LayerItem> { block, plaster };

            // Resistances of 1 + 0.33 + 0.17 give 1.5 m²K/W, so the 0.17 is added by Tools on top
            // of the two layers.
            Assert.Equal(1 / 1.5, Tools.GetHeatTransferCoefficient(layers), 9);
            // (1/0.25 - 1.33 - 0.17) * 0.04 = 0.1 m, rounded up to 30 mm steps
            Assert.Equal(0.1, Tools.GetInsulationThickness(layers, 0.04, 0.25), 9);
            // 100 mm is 3.33 steps of 30 mm, so it rounds up to four steps, 120 mm.
            Assert.Equal(0.12, Tools.GetInsulationThickness(layers, 0.04, 0.25, 30), 9);
            // (4 - 1 - 0.17) * 0.04 = 0.1132 m, rounded up to 10 mm steps
            Assert.Equal(0.1132, Tools.GetInsulationThickness(block, 0.04, 0.25), 9);
            // 113.2 mm needs twelve 10 mm steps, giving 120 mm; this overload takes a single
            // layer.
            Assert.Equal(0.12, Tools.GetInsulationThickness(block, 0.04, 0.25, 10), 9);
        }
    }
}
