/*
 * An opening of a wall with the lintel sets that fit it, and the lintel types those sets are made
 * of. BeamClass builds them; the README ("Lintels over openings") states the rules.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using ClassDefinitions;
using RevitUtilitiesLib;

namespace CyveVik
{
    public class HoleType
    {
        public enum Status
        {
            Ok,
            NoSpaceForBeam,
            NoSuitableBeamFound,
            Undetermined
        }

        /// <summary>The opening's number along the wall, from 1.</summary>
        public int Index { get; internal set; }

        /// <summary>The opening's width in mm.</summary>
        public int W { get; internal set; }

        /// <summary>The wall's thickness in mm.</summary>
        public int Th { get; internal set; }

        /// <summary>The length of a U lintel over this opening in cm: the opening plus both bearings.</summary>
        public double U_lenght { get; internal set; }

        public HoleInstance HoleInstance { get; internal set; }

        public Status HoleStatus { get; internal set; }

        /// <summary>The sets that fit and have room, shortest first.</summary>
        public List<BeamTypeSet> PossibleBeams { get; internal set; } = new List<BeamTypeSet>();

        public BeamTypeSet SelectedBeams { get; set; }

        /// <summary>The ids of the lintels recorded over this opening in SLBT_BeamType.</summary>
        public List<ElementId> CurrentBeams { get; internal set; } = new List<ElementId>();
    }

    /// <summary>Lintels of one type laid side by side across the wall.</summary>
    public class BeamTypeSet
    {
        public BeamTypeSet(BeamType type, int count)
        {
            beams = Enumerable.Repeat(type, count).ToList();
        }

        public List<BeamType> beams { get; }

        public string Name => string.Join("+", beams.Select(b => b.Name));

        /// <summary>The grid's combo shows this where it does not apply its DisplayMember (Mono).</summary>
        public override string ToString() => Name;

        /// <summary>Total width, length and height, in feet.</summary>
        public XYZ Dimensions => new XYZ(beams.Sum(b => Conv.cm(b.Width)), Conv.cm(beams.Max(b => b.Length)), Conv.cm(beams.Max(b => b.Height)));
    }

    /// <summary>A lintel type from a catalogue subgroup; sizes in cm.</summary>
    public class BeamType
    {
        public BeamType(Subgroup subgroup)
        {
            Name = WithoutTags(subgroup.Name);
            Parameters = subgroup.Parameters;
            Width = Size("-width");
            Height = Size("-height");
            Length = Size("-length");
        }

        public string Name { get; }

        public List<Param> Parameters { get; }

        public double Width { get; }

        public double Height { get; }

        public double Length { get; }

        /// <summary>Width, length and height, in feet.</summary>
        public XYZ GetDimensions() => new XYZ(Conv.cm(Width), Conv.cm(Length), Conv.cm(Height));

        /// <summary>The parameter tagged tag, in mm, as cm; 0 when absent.</summary>
        double Size(string tag)
        {
            Param param = Parameters.FirstOrDefault(p => (p.Name ?? "").Split(' ').Contains(tag));
            return param == null ? 0 : double.Parse(param.Value.Replace(',', '.'), CultureInfo.InvariantCulture) / 10;
        }

        /// <summary>A catalogue name without its tags, the words that begin with '-'.</summary>
        static string WithoutTags(string name) => string.Join(" ", name.Split(' ').Where(w => !w.StartsWith("-")));
    }
}
