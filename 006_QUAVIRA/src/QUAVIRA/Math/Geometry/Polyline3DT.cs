/*
 * Generic 3D polyline whose points are Point3DT<T>, with T constrained to IInterpolatable<T>.
 * Every constructor forwards to the Polyline base. Overloads without a closed argument create an
 * open polyline.
 */
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

public class Polyline3DT<T> : Polyline<Point3DT<T>> where T : IInterpolatable<T> {
	public Polyline3DT(bool closed) : base(closed) { }
	public Polyline3DT(int capacity, bool closed) : base(capacity, closed) { }

	public Polyline3DT(bool closed, params Point3DT<T>[] polyline) : base(closed, polyline) { }
	public Polyline3DT(bool closed, IEnumerable<Point3DT<T>> polyline) : base(closed, polyline) { }

	public Polyline3DT() : this(false) { }
	public Polyline3DT(int capacity) : this(capacity, false) { }

	public Polyline3DT(params Point3DT<T>[] points) : this(false, points) { }
	public Polyline3DT(IEnumerable<Point3DT<T>> points) : this(false, points) { }

	/// <summary>
	/// Copy constructor keeps the source's closed flag and hands the source itself to the base as
	/// the point sequence.
	/// </summary>
	public Polyline3DT(Polyline3DT<T> polyline) : this(polyline.Closed, polyline) { }
}
