/*
 * Builds the convex hull of 2D points as a Polygon2D in one pass over points sorted by X, then by
 * Y. The unordered overloads sort the input in place with Point2DComparer and then call the
 * ordered overloads. Every ordered overload ends in the index/length overload, which fills a new
 * or caller-supplied polygon. That pass sorts each point by the side of the first-to-last chord it
 * lies on, growing one chain at the end of the list and one at its front, and trims both with
 * cross-product checks before the last point closes them.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Convex hull calculator for 2D points.
    /// </summary>
    public static class ConvexHull2D
    {
        /// <summary>
        /// Orders by X with ties broken by Y, so equal points end up adjacent and the slice's first
        /// and last elements are its smallest and largest points in that order.
        /// </summary>
        public class Point2DComparer : IComparer<Point2D>
        {
            private Point2DComparer()
            {
            }

            #region IComparer<Point2D> Members

            public int Compare(Point2D a, Point2D b)
            {
                if (a.X < b.X)
                    return -1;
                if (a.X > b.X)
                    return 1;
                if (a.Y < b.Y)
                    return -1;
                if (a.Y > b.Y)
                    return 1;
                return 0;
            }

            #endregion

            /// <summary>
            /// The constructor is private, so this shared field is the only way to get the
            /// comparer.
            /// </summary>
            public static readonly Point2DComparer Instance = new Point2DComparer();
        }

        public static Polygon2D FromUnorderedPoints(Point2D[] points)
        {
            // Array.Sort reorders the caller's array in place, so the caller sees its points
            // sorted after the call.
            Array.Sort(points, Point2DComparer.Instance);
            return FromOrderedPoints(points);
        }

        public static Polygon2D FromUnorderedPoints(
            Point2D[] points, int index, int length)
        {
            // Sorts only the slice from index to index + length - 1 and builds the hull from that
            // slice alone.
            Array.Sort(points, index, length, Point2DComparer.Instance);
            return FromOrderedPoints(points, index, length);
        }

        public static void FromUnorderedPoints(
            Point2D[] points, int index, int length, Polygon2D convexHull)
        {
            Array.Sort(points, index, length, Point2DComparer.Instance);
            FromOrderedPoints(points, index, length, convexHull);
        }

        public static Polygon2D FromOrderedPoints(IList<Point2D> points)
        {
            Polygon2D convexHull = new Polygon2D(points.Count);
            FromOrderedPoints(points, convexHull);
            return convexHull;
        }

        public static Polygon2D FromOrderedPoints(
            IList<Point2D> points, int index, int length)
        {
            Polygon2D convexHull = new Polygon2D(length);
            FromOrderedPoints(points, index, length, convexHull);
            return convexHull;
        }

        public static void FromOrderedPoints(
            IList<Point2D> points, Polygon2D convexHull)
        {
            FromOrderedPoints(points, 0, points.Count, convexHull);
        }

        public static void FromOrderedPoints(
            IList<Point2D> points, int index, int length, Polygon2D convexHull)
        {
            // points[index] and points[lastPointIndex] are never removed: the counters stop pops
            // before the first point, and the last point is added after all pops on its side.
            int lastIndex = length - 1;
            int lastPointIndex = index + lastIndex;
            Point2D lastPoint = points[index];
            convexHull.Add(lastPoint);

            Point2D nextPoint = points[index + lastIndex];
            // The sign of each point's cross product against this first-to-last chord picks its
            // chain.
            Vector2D currentDirection = nextPoint - lastPoint;
            Point2D previousPoint = lastPoint;

            int topCounter = 0;
            int bottomCounter = 0;
            for (int xi = index + 1; xi < lastPointIndex; xi++)
            {
                Point2D point = points[xi];
                // Because sorting makes equal points adjacent, comparing with the previous point
                // drops repeats, including copies of the first point.
                if (point == previousPoint)
                    continue;
                // A positive cross product appends the point after the first point; anything else,
                // including points on the chord, goes in front. The list reads front chain (newest
                // first), first point, end chain, and wraps cyclically.
                if (Vector2D.CrossProduct(point - lastPoint, currentDirection) > 0)
                {
                    if (topCounter > 0)
                    {
                        int hullLast = convexHull.Count - 1;
                        // Operands are evaluated left to right, so hullLast-- makes the edge
                        // convexHull[last] minus convexHull[last - 1]. A result of zero or more
                        // drops the tail: with tail (1,0),(2,0) and point (3,0) it is 0, so (2,0)
                        // goes.
                        double cp = Vector2D.CrossProduct(
                            point - convexHull[hullLast], convexHull[hullLast--] - convexHull[hullLast]);
                        while (cp >= 0)
                        {
                            convexHull.RemoveAt(convexHull.Count - 1);
                            if (--topCounter < 1)
                                break;
                            hullLast = convexHull.Count - 1;
                            cp = Vector2D.CrossProduct(
                                point - convexHull[hullLast], convexHull[hullLast--] - convexHull[hullLast]);
                        }
                    }

                    convexHull.Add(point);
                    topCounter += 1;
                }
                else
                {
                    if (bottomCounter > 0)
                    {
                        int xi2 = 0;
                        // xi2++ makes the edge convexHull[0] minus convexHull[1]. A cross product
                        // of zero or less removes the front point, and bottomCounter stops the
                        // removals before they reach the first point.
                        double cp = Vector2D.CrossProduct(
                            point - convexHull[xi2], convexHull[xi2++] - convexHull[xi2]);
                        while (cp <= 0)
                        {
                            convexHull.RemoveAt(0);
                            if (--bottomCounter < 1)
                                break;

                            xi2 = 0;
                            cp = Vector2D.CrossProduct(
                                point - convexHull[xi2], convexHull[xi2++] - convexHull[xi2]);
                        }
                    }

                    convexHull.Insert(0, point);
                    bottomCounter += 1;
                }

                previousPoint = point;
            }

            // The last sorted point trims the end chain, is appended once, then trims the front
            // chain, which meets it where the list wraps.
            Point2D finalPoint = nextPoint;
            if (topCounter > 0)
            {
                int hullLast = convexHull.Count - 1;
                double cp = Vector2D.CrossProduct(
                    finalPoint - convexHull[hullLast], convexHull[hullLast--] - convexHull[hullLast]);
                while (cp >= 0)
                {
                    convexHull.RemoveAt(convexHull.Count - 1);
                    if (--topCounter < 1)
                        break;

                    hullLast = convexHull.Count - 1;
                    cp = Vector2D.CrossProduct(
                        finalPoint - convexHull[hullLast], convexHull[hullLast--] - convexHull[hullLast]);
                }
            }

            convexHull.Add(finalPoint);

            if (bottomCounter > 0)
            {
                int xi = 0;
                double cp = Vector2D.CrossProduct(
                    finalPoint - convexHull[xi], convexHull[xi++] - convexHull[xi]);
                while (cp <= 0)
                {
                    convexHull.RemoveAt(0);
                    if (--bottomCounter < 1)
                        break;

                    xi = 0;
                    cp = Vector2D.CrossProduct(
                        finalPoint - convexHull[xi], convexHull[xi++] - convexHull[xi]);
                }
            }
        }

        /// <summary>
        /// Hands the polygon to Polygon2D.GetConvexHull without sorting or running the pass above.
        /// </summary>
        public static Polygon2D FromPolygon(IList<Point2D> polygon)
        {
            return Polygon2D.GetConvexHull(polygon);
        }
    }
}
