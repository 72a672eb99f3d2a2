/*
 * Estimates how much of one rectangle is covered by another rectangle, or by a set of them, by
 * sampling a grid of points over the first rectangle and scaling the share that lands inside by
 * its area. It also tests whether two rectangles' edges touch. Corners are read as A, B, C, D in
 * order around the shape, with AB taken as the width and AD as the length. Point containment uses
 * a dot product against each edge. The edge test passes every pair of edges to the segment
 * intersection routine and reduces each result to yes or no with HasCommonPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace CyveVik
{
  public static class PlaneGeometryUtils
  {
    /// <summary>
    /// Grid divisors for the single-rectangle overlap: each side is split into this many steps, so
    /// about 128 by 512 samples are taken whatever the rectangle's size.
    /// </summary>
    private static double WidthResolution = 128;
    private static double LengthResolution = 512;

    #region Public Methods

    public static double CommonAreaWith(this RectangleOnPlane rectangle, RectangleOnPlane other)
    {
      XY deltaWidth = rectangle.B - rectangle.A;
      XY deltaLength = rectangle.D - rectangle.A;
      XY deltaWidthNormalized = deltaWidth.Normal();
      XY deltaLengthNormalized = deltaLength.Normal();

      double width = deltaWidth.VectorLength();
      double length = deltaLength.VectorLength();

      double widthDelta = width / WidthResolution;
      double lengthDelta = length / LengthResolution;

      int pointsCount = 0;
      int insidePointsCount = 0;

      // Samples start at corner A and stop before the far edges. A zero width or length leaves no
      // samples, so the method returns 0, and the NaN from normalizing a zero vector never reaches
      // the result.
      for (double l = 0; l < length; l += lengthDelta)
      {
        for (double w = 0; w < width; w += widthDelta)
        {
          XY currentPoint = rectangle.A + deltaWidthNormalized * w + deltaLengthNormalized * l;
          if (currentPoint.InsideRectangle(other))
            insidePointsCount++;

          pointsCount++;
        }
      }

      if (pointsCount < 1)
        return 0;

      double insideRatio = insidePointsCount / (double)pointsCount;

      // Example: a 2 by 4 rectangle with half its samples inside gives 0.5 × 2 × 4 = 4.
      return insideRatio * width * length;
    }

    public static double CommonAreaWith(this RectangleOnPlane rectangle, List<RectangleOnPlane> elements)
    {
      XY deltaWidth = rectangle.B - rectangle.A;
      XY deltaLength = rectangle.D - rectangle.A;
      XY deltaWidthNormalized = Normal(deltaWidth);
      XY deltaLengthNormalized = Normal(deltaLength);

      double width = VectorLength(deltaWidth);
      double length = VectorLength(deltaLength);

      // The step is fixed at 0.01 plane units, so the sample count grows with area: a 1 by 1
      // rectangle takes about 10,000 points.
      double widthDelta = 0.01;
      double lengthDelta = 0.01;

 
      int pointsCount = 0;
      int insidePointsCount = 0;

      for (double l = 0; l < length; l += lengthDelta)
      {
        for (double w = 0; w < width; w += widthDelta)
        {
          var currentPoint = rectangle.A + deltaWidthNormalized * w + deltaLengthNormalized * l;
          // A point counts once if it lies in any element, so where elements overlap the shared
          // area is not counted twice.
          var isInside = elements.Any(x => currentPoint.InsideRectangle(x));

          if (isInside)
            insidePointsCount++;

          pointsCount++;
        }
      }

      if (pointsCount < 1)
        return 0;

      double insideRatio = insidePointsCount / (double)pointsCount;

      return insideRatio * width * length;
    }

    /// <summary>
    /// Divides each component by the vector's length, so a zero vector gives NaN components.
    /// </summary>
    public static XY Normal(this XY v)
    {
      double length = VectorLength(v);

      XY result = new XY()
      {
        X = v.X / length,
        Y = v.Y / length
      };

      return result;
    }

    public static XY Add(this XY v, double x, double y)
    {
      var result = new XY()
      {
        X = v.X + x,
        Y = v.Y + y
      };

      return result;
    }

    public static double VectorLength(this XY v)
    {
      return Math.Sqrt(v.X * v.X + v.Y * v.Y);
    }

    public static bool InsideRectangle(this XY point, RectangleOnPlane rect)
    {
      // Each test checks that the point lies forward along an edge from that edge's start, which
      // depends on right angles and corners given in order. Example: with A(0,0), B(1,0), C(1,1)
      // and D(0,1), the four tests reduce to x ≥ 0, y ≥ 0, x ≤ 1 and y ≤ 1, with the boundary
      // included.
      XY AB = rect.B - rect.A;
      XY BC = rect.C - rect.B;
      XY CD = rect.D - rect.C;
      XY DA = rect.A - rect.D;

      XY AP = point - rect.A;
      XY BP = point - rect.B;
      XY CP = point - rect.C;
      XY DP = point - rect.D;

      bool result = XY.DotProduct(AB, AP) >= 0 && XY.DotProduct(BC, BP) >= 0 && XY.DotProduct(CD, CP) >= 0 && XY.DotProduct(DA, DP) >= 0;
      return result;
    }

    /// <summary>
    /// Only edges are compared, so a rectangle lying wholly inside the other without touching its
    /// edges returns false.
    /// </summary>
    public static bool RectanglesLinesIntersect(this RectangleOnPlane rect1, RectangleOnPlane rect2)
    {
      var lines1 = new List<Tuple<XY, XY>>();
      var lines2 = new List<Tuple<XY, XY>>();

      lines1.Add(new Tuple<XY, XY>(rect1.A, rect1.B));
      lines1.Add(new Tuple<XY, XY>(rect1.B, rect1.C));
      lines1.Add(new Tuple<XY, XY>(rect1.C, rect1.D));
      lines1.Add(new Tuple<XY, XY>(rect1.D, rect1.A));

      lines2.Add(new Tuple<XY, XY>(rect2.A, rect2.B));
      lines2.Add(new Tuple<XY, XY>(rect2.B, rect2.C));
      lines2.Add(new Tuple<XY, XY>(rect2.C, rect2.D));
      lines2.Add(new Tuple<XY, XY>(rect2.D, rect2.A));

      foreach (var line in lines1)
      {
        bool lineIntersect = lines2.Any(x => LinesIntersection(x.Item1, x.Item2, line.Item1, line.Item2).HasCommonPoints());
        if (lineIntersect)
          return true;
      }
      
      return false;
    }

    public static LinesIntersectionState LinesIntersection(XY p1, XY p2, XY q1, XY q2)
    {
      XY deltaP = new XY(p2.X - p1.X, p2.Y - p1.Y);
      XY deltaQ = new XY(q2.X - q1.X, q2.Y - q1.Y);
      // This is the cross product of the two directions, and zero means the segments are parallel.
      // denominatorNumerator1 is the cross product of q1 − p1 with p's direction, which is zero
      // when q1 lies on p's line, so both being zero means the segments are collinear.
      double denominator = deltaP.X * deltaQ.Y - deltaP.Y * deltaQ.X;

      XY deltaQP1 = new XY(q1.X - p1.X, q1.Y - p1.Y);
      double denominatorNumerator1 = deltaQP1.X * deltaP.Y - deltaQP1.Y * deltaP.X;

      if (denominator == 0 && denominatorNumerator1 == 0)
      {
        // Collinear segments overlap when their extents overlap on both axes; on a vertical or a
        // horizontal pair one axis is a single shared value, so the other settles it. One segment
        // inside the other and touching ends both count.
        bool overlappingX = Math.Max(Math.Min(p1.X, p2.X), Math.Min(q1.X, q2.X)) <= Math.Min(Math.Max(p1.X, p2.X), Math.Max(q1.X, q2.X));
        bool overlappingY = Math.Max(Math.Min(p1.Y, p2.Y), Math.Min(q1.Y, q2.Y)) <= Math.Min(Math.Max(p1.Y, p2.Y), Math.Max(q1.Y, q2.Y));

        if (overlappingX && overlappingY)
          return LinesIntersectionState.CollinearOverlapping;
        else
          return LinesIntersectionState.CollinearDisjoint;
      }

      if (denominator == 0 && denominatorNumerator1 != 0)
        return LinesIntersectionState.ParallelNonIntersecting;


      double denominatorNumerator2 = deltaQP1.X * deltaQ.Y - deltaQP1.Y * deltaQ.X;

      // t is the fraction along q1→q2 and w the fraction along p1→p2 where the lines meet.
      // Example: p from (0,0) to (2,2) and q from (0,2) to (2,0) give a denominator of −8 and t =
      // w = −4 / −8 = 0.5, meeting at (1,1).
      double t = denominatorNumerator1 / denominator;
      double w = denominatorNumerator2 / denominator;

      if (denominator != 0)
      {
        if (t >= 0 && t <= 1 && w >= 0 && w <= 1)
          return LinesIntersectionState.Intersect;
      }

      return LinesIntersectionState.NotIntersect;
    }

    public static bool HasCommonPoints(this LinesIntersectionState state)
    {
      switch (state)
      {
        case LinesIntersectionState.NotIntersect:
        case LinesIntersectionState.ParallelNonIntersecting:
        case LinesIntersectionState.CollinearDisjoint:
          return false;
        case LinesIntersectionState.Intersect:
        case LinesIntersectionState.CollinearOverlapping:
          return true;
        // Any enum value not listed above is treated as having common points.
        default: return true;
      }
    }
    #endregion Public Methods
  }
}
