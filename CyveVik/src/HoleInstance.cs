/*
 * The openings of a wall that can take a lintel: doors and windows (FamilyInstanceHole),
 * rectangular openings (RectangularOpeninghole) and holes made by editing the wall's profile
 * (WallProfileEditHole, which nothing creates here).
 */
using System;
using Autodesk.Revit.DB;

namespace CyveVik
{
    public class HoleInstance
    {
        /// <summary>The door, window or opening element.</summary>
        public Element Element { get; protected set; }

        /// <summary>The wall the opening is in.</summary>
        public Element Host { get; protected set; }

        public ElementId Id => Element.Id;

        /// <summary>The bottom centre of the opening.</summary>
        public XYZ LocationPoint { get; protected set; }

        protected XYZ dimensions = XYZ.Zero;

        /// <summary>Width along the wall, depth and height in feet; 0 where unknown.</summary>
        public XYZ Dimensions() => dimensions;
    }

    public class FamilyInstanceHole : HoleInstance
    {
        public FamilyInstanceHole(FamilyInstance instance)
        {
            Element = instance;
            Host = instance.Host;
            LocationPoint = (instance.Location as Autodesk.Revit.DB.LocationPoint)?.Point;
            dimensions = new XYZ(Size(instance, BuiltInParameter.FAMILY_WIDTH_PARAM), (Host as Wall)?.Width ?? 0, Size(instance, BuiltInParameter.FAMILY_HEIGHT_PARAM));
        }

        static double Size(FamilyInstance instance, BuiltInParameter parameter) => instance.Symbol.get_Parameter(parameter)?.AsDouble() ?? 0;
    }

    public class RectangularOpeninghole : HoleInstance
    {
        public RectangularOpeninghole(Opening opening)
        {
            Element = opening;
            Host = opening.Host;
            XYZ a = opening.BoundaryRect[0], b = opening.BoundaryRect[1];
            LocationPoint = new XYZ((a.X + b.X) / 2, (a.Y + b.Y) / 2, Math.Min(a.Z, b.Z));
            dimensions = new XYZ(new XYZ(a.X - b.X, a.Y - b.Y, 0).GetLength(), (Host as Wall)?.Width ?? 0, Math.Abs(a.Z - b.Z));
        }
    }

    public class WallProfileEditHole : HoleInstance
    {
    }

    public static class holeFactory
    {
        public static HoleInstance Create(FamilyInstance instance) => new FamilyInstanceHole(instance);

        public static HoleInstance Create(Opening opening) => new RectangularOpeninghole(opening);
    }
}
