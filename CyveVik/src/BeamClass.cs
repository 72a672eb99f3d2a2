/*
 * Matches a wall's openings with the lintel types chosen in the catalogue, and reads and clears
 * the lintels recorded over an opening. The README ("Lintels over openings") states the rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ClassDefinitions;
using RevitUtilitiesLib;

namespace CyveVik
{
    public static class BeamClass
    {
        /// <summary>The least length, in mm, a lintel must rest on the wall at each side of the opening.</summary>
        public const double MinBearing = 100;

        /// <summary>One row per opening, numbered along the wall, with the sets that fit it.</summary>
        public static List<HoleType> BeamsToHoles(List<HoleInstance> holes, List<Subgroup> beams, Wall wall)
        {
            double mm = CyveVik.ImperialDutRatio(DisplayUnitType.DUT_MILLIMETERS);
            Curve line = (wall.Location as LocationCurve).Curve;
            XYZ start = line.GetEndPoint(0), direction = line.GetEndPoint(1) - start;
            double wallLength = direction.GetLength() * mm, thickness = wall.Width * mm;
            double Along(HoleInstance h) => (h.LocationPoint - start).DotProduct(direction.Normalize()) * mm;
            List<BeamType> types = beams.Select(b => new BeamType(b)).ToList();
            List<HoleInstance> ordered = holes.OrderBy(Along).ToList();
            var spans = ordered.Select(h => (centre: Along(h), width: h.Dimensions().X * mm)).ToList();

            var rows = new List<HoleType>();
            for (int i = 0; i < ordered.Count; i++)
            {
                var (centre, width) = spans[i];
                var records = Records(ordered[i]);
                var hole = new HoleType
                {
                    Index = i + 1,
                    HoleInstance = ordered[i],
                    W = (int)Math.Round(width),
                    Th = (int)Math.Round(thickness),
                    U_lenght = (width + 2 * MinBearing) / 10,
                    CurrentBeams = records.Select(r => r.id).ToList(),
                    HoleStatus = HoleType.Status.Undetermined,
                };
                rows.Add(hole);
                if (width <= 0 || thickness <= 0)
                {
                    continue;
                }
                var fitting = types.Select(t => new BeamTypeSet(t, t.Width > 0 ? Math.Max(1, (int)Math.Floor(thickness / (t.Width * 10))) : 1))
                    .Select(set => (set, length: set.Name[0] == 'U' ? hole.U_lenght * 10 : set.beams[0].Length * 10))
                    .Where(s => s.length >= width + 2 * MinBearing).ToList();
                hole.PossibleBeams = fitting
                    .Where(s => centre - s.length / 2 >= 0 && centre + s.length / 2 <= wallLength
                        && spans.Where((o, j) => j != i).All(o => o.centre + o.width / 2 <= centre - s.length / 2 || o.centre - o.width / 2 >= centre + s.length / 2))
                    .OrderBy(s => s.length).Select(s => s.set).ToList();
                hole.HoleStatus = hole.PossibleBeams.Count > 0 ? HoleType.Status.Ok : fitting.Count > 0 ? HoleType.Status.NoSpaceForBeam : HoleType.Status.NoSuitableBeamFound;
                string placed = string.Join("+", records.Select(r => r.name));
                hole.SelectedBeams = hole.PossibleBeams.FirstOrDefault(s => s.Name == placed) ?? hole.PossibleBeams.FirstOrDefault();
            }
            return rows;
        }

        /// <summary>Removes the opening's lintels from SLBT_BeamType, on the door or window and on the wall.</summary>
        public static void ClearbeamIdsForOpening(HoleInstance hole)
        {
            var host = new Params(hole.Host, "SLBT_BeamType");
            List<string> entries = (host.AsString() ?? "").Split('^').ToList();
            if (hole is FamilyInstanceHole)
            {
                var instance = new Params(hole, "SLBT_BeamType");
                string[] pairs = (instance.AsString() ?? "").Split(';');
                entries = entries.Select(e => string.Join(";", e.Split(';').Where(p => !pairs.Contains(p)))).ToList();
                instance.Set("");
            }
            else
            {
                entries.RemoveAll(e => e.StartsWith(hole.Id + ";"));
            }
            host.Set(string.Join("^", entries.Where(e => e.Length > 0)));
        }

        /// <summary>
        /// The "name-id" pairs recorded for the opening: a door's or window's own SLBT_BeamType,
        /// or the opening's "holeId;name-id;…" entry in its wall's.
        /// </summary>
        static List<(string name, ElementId id)> Records(HoleInstance hole)
        {
            string text;
            if (hole is FamilyInstanceHole)
            {
                text = new Params(hole, "SLBT_BeamType").AsString();
            }
            else
            {
                string entry = (new Params(hole.Host, "SLBT_BeamType").AsString() ?? "").Split('^').FirstOrDefault(e => e.StartsWith(hole.Id + ";"));
                text = entry?.Substring(entry.IndexOf(';') + 1);
            }
            return (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => (p.Substring(0, p.LastIndexOf('-')), new ElementId(int.Parse(p.Substring(p.LastIndexOf('-') + 1))))).ToList();
        }
    }
}
