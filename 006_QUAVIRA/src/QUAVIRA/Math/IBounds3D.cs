using System;
using System.Collections.Generic;

namespace QUAVIRA.Math
{
    /// <summary>
    /// A 3D region bounding some geometry, given by its corners.
    /// </summary>
    public interface IBounds3D
    {
        void CollectCorners(IList<Point3D> points);

        void CollectCorners(List<Point3D> points);

        void CollectCorners(Matrix4D transform, IList<Point3D> points);

        void CollectCorners(Action<Point3D> addPoint);

        void CollectCorners(Matrix4D transform, Action<Point3D> addPoint);

        IList<Point3D> GetCorners();

        /// <summary>
        /// Bounds grown by delta on every side.
        /// </summary>
        IBounds3D GetExpandedBounds(double delta);

        /// <summary>
        /// A measure of the size: the length of the diagonal.
        /// </summary>
        double GetLength();

        IBounds3D GetTransformedBounds(Matrix4D transform);

        double GetVolume();

        bool IsInside(Point3D point, double precision);

        /// <summary>
        /// Some corner of the bounds, for callers that need any point on them.
        /// </summary>
        Point3D UnspecifiedCornerPosition { get; }
    }
}
