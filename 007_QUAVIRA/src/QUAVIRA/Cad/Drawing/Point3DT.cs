using System;
using System.Collections.Generic;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
    /// <summary>
    /// Point with either an (x, y) or (x, y, z) location (the latter in which case it is called
    /// a 3D point).
    /// A type is also attached. This type field can be used for any custom category.
    /// </summary>
    /// <remarks>The type is defined as 32bits setting apart 8 bits per byte. The first byte is
    /// always 0. The second least significant byte is for entity flag bits. The third least significant byte
    /// is for point type bits. The most significant byte is reserved for future use. If you need a custom type marker then
    /// the Tag field in BaseEntity can likely also be used.
    /// </remarks>
    public struct Point3DT
    {

        /// <summary>
        /// The zero point (0, 0, 0) of type 0.
        /// </summary>
        public static readonly Point3DT Zero = new Point3DT(Point3D.Zero, 0);

        /// <summary>
        /// Create an instance with a given position.
        /// </summary>
        /// <param name="position">
        /// The position.
        /// </param>
        public Point3DT(Point3D position)
        {
            // Assigning a default struct first sets every field, Type included, to zero, which a
            // struct constructor must do before it returns; Position is then overwritten, so the
            // point gets type 0.
            this = new Point3DT();
            Position = position;
        }

        /// <summary>
        /// Create an instance with a given position and type.
        /// </summary>
        /// <param name="position">
        /// The position.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        public Point3DT(Point3D position, uint type)
        {
            // Both fields are assigned here, so no blanket default assignment is needed as in the
            // one-argument constructor.
            Position = position;
            Type = type;
        }

        /// <summary>
        /// 3D position.
        /// </summary>
        public Point3D Position;

        /// <summary>
        /// Type of the point.
        /// </summary>
        /// <remarks>The type is defined as 32bits setting apart 8 bits per byte. The first byte is
        /// always 0. The second least significant byte is for entity flag bits. The third least significant byte
        /// is for point type bits. The most significant byte is reserved for future use. If you need a custom type marker then
        /// the Tag field in BaseEntity can likely also be used.
        /// </remarks>
        public uint Type;

    }

    /// <summary>
    /// 3D Polyline.
    /// </summary>
    [Serializable]
    public class Polyline3DT : Polyline<Point3DT>
    {

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="closed">
        /// Whether the polyline is closed or not.
        /// </param>
        public Polyline3DT(bool closed)
            : base(closed) { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="capacity">
        /// The capacity, i.e. the number of points it can initially contain without having to reallocate memory.
        /// </param>
        /// <param name="closed">
        /// Whether the polyline is closed or not.
        /// </param>
        public Polyline3DT(int capacity, bool closed)
            : base(capacity, closed) { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="closed">
        /// Whether the polyline is closed or not.
        /// </param>
        /// <param name="points">
        /// The points that belong to the polyline.
        /// </param>
        public Polyline3DT(bool closed, params Point3DT[] points)
            : base(closed, points) { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="closed">
        /// Whether the polyline is closed or not.
        /// </param>
        /// <param name="polyline">
        /// Point collection to copy points from.
        /// </param>
        public Polyline3DT(bool closed, IList<Point3DT> polyline)
            : base(closed, polyline) { }

        /// <summary>
        /// Create an instance, initially an empty non-closed polyline.
        /// </summary>
        public Polyline3DT()
            : this(false) { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="capacity">
        /// The capacity, i.e. the number of points it can initially contain without having to reallocate memory.
        /// </param>
        public Polyline3DT(int capacity)
            : this(capacity, false) { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="points">
        /// The points that belong to the polyline.
        /// </param>
        public Polyline3DT(params Point3DT[] points)
            : this(false, points) { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="polyline">
        /// Point collection to copy points from.
        /// </param>
        public Polyline3DT(IList<Point3DT> polyline)
            : this(false, polyline) { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="polyline">Instance to copy from.</param>
        public Polyline3DT(Polyline3DT polyline)
            : this(polyline.Closed, polyline)
        {
        }

        /// <summary>
        /// Return a polyline equal to this one but in reverse order.
        /// </summary>
        /// <returns>Reversed polyline.</returns>
        public Polyline3DT GetReverse()
        {
            // Capacity is preset to Count so adding every point needs no reallocation, and the
            // Closed flag is carried over.
            Polyline3DT result = new Polyline3DT(Count, Closed);
            // Walking backwards from Count - 1 to 0 keeps the points themselves, Type included,
            // and changes only their order. For a closed polyline the closing segment stays the
            // same, running the other way.
            for (int i = Count - 1; i >= 0; i--)
                result.Add(this[i]);
            return result;
        }

        /// <summary>
        /// Get a sub set of (control) points from this polyline.
        /// </summary>
        public Polyline3DT GetSubPolyline(int start, int length)
        {
            // This polyline is passed as the point list, so the same bounds rules apply to start
            // and length against Count.
            return GetSubPolyline(this, start, length);
        }

        /// <summary>
        /// Get a sub set of (control) points from a polyline.
        /// </summary>
        public static Polyline3DT GetSubPolyline(IList<Point3DT> points, int start, int length)
        {
            // The result is always open, whatever the source's Closed flag, because the sub
            // polyline uses the one-argument constructor.
            Polyline3DT result = new Polyline3DT(length);
            // Points from start up to but not including start + length are copied, so start and
            // start + length must lie within the list or the indexer fails. A length of 0 gives an
            // empty result.
            int end = start + length;
            for (int i = start; i < end; i++)
                result.Add(points[i]);
            return result;
        }

        /// <summary>
        /// Get the length of this polyline.
        /// </summary>
        public double GetLength()
        {
            return GetLength(this, Closed);
        }

        /// <summary>
        /// Get the length of a polyline.
        /// </summary>
        public static double GetLength(IList<Point3DT> points, bool closed)
        {
            double result = 0.0;
            // With zero or one point there is no segment, so the length is 0 whether or not the
            // polyline is closed.
            if (points.Count >= 2)
            {
                // last holds the start of the current segment and moves forward each step, so
                // every point is read only once.
                Point3DT last = points[0];
                for (int i = 1, cnt = points.Count; i < cnt; i++)
                {
                    Point3DT next = points[i];
                    // Segment lengths use only Position; the Type tag of each point has no effect
                    // on the length.
                    result += (next.Position - last.Position).GetLength();
                    last = next;
                }
                if (closed)
                    result += (points[0].Position - last.Position).GetLength();
            }
            return result;
        }

        /// <summary>
        /// Create a new Polyline3D with the control points from this polyline.
        /// </summary>
        /// <returns>Polyline3D</returns>
        public Polyline3D ToPolyline3D()
        {
            // Closed and the point count carry over, but each point's Type is dropped and only its
            // Position is copied.
            Polyline3D result = new Polyline3D(Count, Closed);
            // Points are copied in their current order, so index i in the result matches index i
            // here.
            for (int i = 0; i < Count; i++)
            {
                result.Add(this[i].Position);
            }
            return result;
        }

    }
}
