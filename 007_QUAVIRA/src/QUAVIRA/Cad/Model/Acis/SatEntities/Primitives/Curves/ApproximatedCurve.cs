/*
 * Keeps an ordered, growing list of 3D points that callers fill through the add methods and read
 * back by index, as an array copy, or by enumeration. Every add path ends in the one private list,
 * either through AddPoint or, in one overload, through a direct insert. No member removes or
 * replaces points, so the list only grows.
 */
using System.Collections;
using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
    public class ApproximatedCurve : IEnumerable<Point3D>
    {
        #region Public methods

        public void AddPoint(Point3D point)
        {
            points.Add(point);
        }

        #endregion

        #region Private fields

        /// <summary>
        /// The only storage; its order is the order in which points were added.
        /// </summary>
        private readonly List<Point3D> points = new List<Point3D>();

        #endregion

        #region Public methods

        public void AddPoints(params Point3D[] addPoints)
        {
            foreach (Point3D point in addPoints)
            {
                AddPoint(point);
            }
        }

        public void AddPoints(IEnumerable<Point3D> addPoints)
        {
            foreach (Point3D point in addPoints)
            {
                AddPoint(point);
            }
        }

        /// <summary>
        /// Walks the array from its last element to its first, so passing a, b, c appends c, b, a
        /// after the existing points.
        /// </summary>
        public void AddPointsReversed(params Point3D[] addPoints)
        {
            for (int i = addPoints.Length - 1; i >= 0; i--)
            {
                AddPoint(addPoints[i]);
            }
        }

        public void AddPointsReversed(IEnumerable<Point3D> addPoints)
        {
            int i = points.Count;
            foreach (Point3D addPoint in addPoints)
            {
                points.Insert(i, addPoint);
            }
        }

        public void AddPoints(IEnumerable<Point3D> addPoints, bool reversed)
        {
            if (reversed)
            {
                AddPointsReversed(addPoints);
            }
            else
            {
                AddPoints(addPoints);
            }
        }

        #endregion

        #region Public properties

        public Point3D[] Points
        {
            // List.ToArray builds a new array on each call, so adding to or reassigning its slots
            // leaves the curve unchanged.
            get { return points.ToArray(); }
        }

        /// <summary>
        /// Index goes straight to the list, so a value outside 0 to Count - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Point3D this[int index]
        {
            get { return points[index]; }
        }

        public int Count
        {
            get { return points.Count; }
        }

        #endregion

        #region IEnumerable implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<Point3D> GetEnumerator()
        {
            // This is the list's own enumerator, so adding points while enumerating makes the next
            // MoveNext throw.
            return points.GetEnumerator();
        }

        #endregion
    }
}
