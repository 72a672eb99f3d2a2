/*
 * Stand-in for Revit's geometry classes: points and vectors (XYZ), bound lines, transforms and box
 * solids. Lengths are Revit's internal feet. Only the members the add-in and CyveVik call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double k) => new XYZ(a.X * k, a.Y * k, a.Z * k);

        public double DotProduct(XYZ b) => X * b.X + Y * b.Y + Z * b.Z;
        public XYZ CrossProduct(XYZ b) => new XYZ(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => this * (1 / GetLength());
        public double DistanceTo(XYZ b) => (this - b).GetLength();

        /// <summary>The angle from this vector to right, counter-clockwise about normal, in [0, 2π).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            double angle = Math.Atan2(normal.DotProduct(CrossProduct(right)), DotProduct(right));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>This point turned by angle about the axis through origin along direction (unit).</summary>
        internal XYZ Rotate(XYZ origin, XYZ direction, double angle)
        {
            XYZ v = this - origin;
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return origin + v * c + direction.CrossProduct(v) * s + direction * (direction.DotProduct(v) * (1 - c));
        }

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class GeometryObject { }

    public class Curve : GeometryObject
    {
        internal XYZ start, end;

        public XYZ GetEndPoint(int index) => index == 0 ? start : end;

        public double Length => start.DistanceTo(end);

        /// <summary>The nearest point of the bound curve; Parameter is its distance from the start.</summary>
        public IntersectionResult Project(XYZ point)
        {
            XYZ direction = (end - start).Normalize();
            double t = Math.Max(0, Math.Min(Length, (point - start).DotProduct(direction)));
            return new IntersectionResult { Parameter = t };
        }

        public double ComputeNormalizedParameter(double parameter) => parameter / Length;

        /// <summary>With endPointsIncluded the parameter is normalised: 0 is the start and 1 the end.</summary>
        public XYZ Evaluate(double parameter, bool endPointsIncluded)
        {
            double t = endPointsIncluded ? parameter : parameter / Length;
            return start + (end - start) * t;
        }

        internal Curve Transformed(Func<XYZ, XYZ> f) => Line.CreateBound(f(start), f(end));
    }

    public class Line : Curve
    {
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line { start = endpoint1, end = endpoint2 };

        public XYZ Origin => start;

        public XYZ Direction => (end - start).Normalize();
    }

    public class IntersectionResult
    {
        public double Parameter { get; internal set; }
    }

    public class Transform
    {
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ BasisX { get; internal set; } = XYZ.BasisX;
        public XYZ BasisY { get; internal set; } = XYZ.BasisY;
        public XYZ BasisZ { get; internal set; } = XYZ.BasisZ;

        public static Transform Identity => new Transform();

        public XYZ OfPoint(XYZ p) => Origin + BasisX * p.X + BasisY * p.Y + BasisZ * p.Z;

        /// <summary>The inverse of this rigid transform (orthonormal basis).</summary>
        public Transform Inverse
        {
            get
            {
                // This transposes the basis and never checks it, so the result is right only for
                // an orthonormal basis; Revit's Inverse also handles scaled or skewed transforms
                // that can be inverted.
                var rows = new Transform
                {
                    BasisX = new XYZ(BasisX.X, BasisY.X, BasisZ.X),
                    BasisY = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y),
                    BasisZ = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z),
                };
                rows.Origin = XYZ.Zero - rows.OfPoint(Origin);
                return rows;
            }
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; internal set; }
        public XYZ Max { get; internal set; }
    }

    /// <summary>A solid held as the corners of a box.</summary>
    public class Solid : GeometryObject
    {
        internal List<XYZ> corners = new List<XYZ>();

        public BoundingBoxXYZ GetBoundingBox() => new BoundingBoxXYZ
        {
            Min = new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z)),
            Max = new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z)),
        };
    }

    public static class SolidUtils
    {
        public static Solid Clone(Solid solid) => new Solid { corners = solid.corners.ToList() };

        public static Solid CreateTransformed(Solid solid, Transform transform) =>
            new Solid { corners = solid.corners.Select(transform.OfPoint).ToList() };
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal List<GeometryObject> objects = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Options carries no settings here, and the stub's get_Geometry ignores it; Revit's Options
    /// holds the detail level, view and reference settings.
    /// </summary>
    public class Options { }

    public class Location
    {
        /// <summary>Turns the location about the axis line by angle (radians).</summary>
        public bool Rotate(Line axis, double angle)
        {
            XYZ direction = axis.Direction;
            if (this is LocationPoint point)
                point.Point = point.Point.Rotate(axis.Origin, direction, angle);
            else if (this is LocationCurve curve)
                curve.Curve = curve.Curve.Transformed(p => p.Rotate(axis.Origin, direction, angle));
            // This always returns true, even for a location that is neither a point nor a curve
            // and so does not move; Revit reports whether the rotation actually happened.
            return true;
        }
    }

    public class LocationPoint : Location
    {
        public XYZ Point { get; set; }
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }
}
