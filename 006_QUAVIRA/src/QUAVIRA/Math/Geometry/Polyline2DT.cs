/*
 * Generic 2D polyline whose points are Point2DT<T>, with T constrained to IInterpolatable<T>.
 * Every constructor forwards to the Polyline base. Overloads without a closed argument create an
 * open polyline.
 */
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

public class Polyline2DT<T> : Polyline<Point2DT<T>> where T : IInterpolatable<T> {
	public Polyline2DT(bool closed) : base(closed) { }
	public Polyline2DT(int capacity, bool closed) : base(capacity, closed) { }

	public Polyline2DT(bool closed, params Point2DT<T>[] polyline) : base(closed, polyline) { }
	public Polyline2DT(bool closed, IEnumerable<Point2DT<T>> polyline) : base(closed, polyline) { }

	public Polyline2DT() : this(false) { }
	public Polyline2DT(int capacity) : this(capacity, false) { }

	public Polyline2DT(params Point2DT<T>[] points) : this(false, points) { }
	public Polyline2DT(IEnumerable<Point2DT<T>> points) : this(false, points) { }

	/// <summary>
	/// Copy constructor keeps the source's closed flag and hands the source itself to the base as
	/// the point sequence.
	/// </summary>
	public Polyline2DT(Polyline2DT<T> polyline) : this(polyline.Closed, polyline) { }
}
