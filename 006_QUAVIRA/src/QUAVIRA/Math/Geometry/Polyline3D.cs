/*
 * Holds an ordered list of 3D points plus a closed flag, and builds such lists from 2D points,
 * copies, sub-ranges, reversals and matrix transforms. Constructors that take a Matrix4D run every
 * input point through it while filling a list preallocated to the input count. Length sums the
 * segment distances, adding the segment back to the first point only when closed. Transform
 * rewrites points in place, while GetTransformed, GetTransformed4D and TransformTo2D return new
 * polylines carrying the same closed flag.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

[Serializable]
public class Polyline3D : Polyline<Point3D> {
	public Polyline3D(bool closed) : base(closed) { }
	public Polyline3D(int capacity, bool closed) : base(capacity, closed) { }

	public Polyline3D(bool closed, params Point3D[] points) : base(closed, points) { }
	public Polyline3D(bool closed, IList<Point3D> polyline) : base(closed, polyline) { }

	public Polyline3D() : this(false) { }
	public Polyline3D(int capacity) : this(capacity, false) { }

	public Polyline3D(params Point3D[] points) : this(false, points) { }
	public Polyline3D(IList<Point3D> polyline) : this(false, polyline) { }

	/// <summary>
	/// Each 2D point goes through the Point2D-to-Point3D cast, and capacity is set to the input
	/// count up front.
	/// </summary>
	public Polyline3D(bool closed, IList<Point2D> points) : this(points.Count, closed) {
		for (int i = 0; i < points.Count; i++)
			Add((Point3D)points[i]);
	}

	public Polyline3D(Polyline2D polyline) : this(polyline.Count, polyline.Closed) {
		for (int i = 0; i < polyline.Count; i++)
			Add((Point3D)polyline[i]);
	}

	public Polyline3D(Polyline3D polyline) : this(polyline.Closed, polyline) { }

	public Polyline3D(Matrix4D transform, Polyline3D polyline) : this(polyline.Count, polyline.Closed) {
		int count = polyline.Count;
		for (int i = 0; i < count; i++)
			Add(transform.Transform(polyline[i]));
	}

	public Polyline3D(bool closed, Matrix4D transform, IList<Point3D> points) : this(points.Count, closed) {
		int count = points.Count;
		for (int i = 0; i < count; i++)
			Add(transform.Transform(points[i]));
	}

	public Polyline3D(bool closed, Matrix4D transform, IList<Vector4D> points) : this(points.Count, closed) {
		int count = points.Count;
		for (int i = 0; i < count; i++)
			Add(transform.TransformTo3D(points[i]));
	}

	public Polyline3D GetReverse() {
		Polyline3D result = new(Count, Closed);
		// Counts down from Count-1 to 0, so points [a,b,c] give [c,b,a]; the closed flag is kept.
		for (int i = Count; --i >= 0;)
			result.Add(this[i]);
		return result;
	}

	public Polyline3D GetSubPolyline(int start, int length) {
		return GetSubPolyline(this, start, length);
	}

	/// <summary>
	/// Copies indices start to start+length-1, e.g. start 2 and length 3 take indices 2, 3 and 4.
	/// The result is always open, and no clamping is done here.
	/// </summary>
	public static Polyline3D GetSubPolyline(IList<Point3D> points, int start, int length) {
		int end = start + length;
		Polyline3D polyline = new(length);
		for (int i = start; i < end; i++)
			polyline.Add(points[i]);
		return polyline;
	}

	public Polyline3D GetTransformed(Matrix4D transform) {
		return new Polyline3D(Closed, transform, this);
	}

	public Polyline4D GetTransformed4D(Matrix4D transform) {
		return new Polyline4D(Closed, transform, this);
	}

	public double GetLength() {
		return GetLength(this, Closed);
	}

	/// <summary>
	/// For example, open (0,0,0),(3,0,0),(3,4,0) gives 3+4=7, and closed adds the 5-long closing
	/// segment for 12. Fewer than two points give 0.
	/// </summary>
	public static double GetLength(IList<Point3D> points, bool closed) {
		double length = 0;
		if (points.Count > 1) {
			Point3D previousPoint = points[0];
			for (int i = 1; i < points.Count; i++) {
				Point3D point = points[i];
				length += (point - previousPoint).GetLength();
				previousPoint = point;
			}

			if (closed)
				length += (points[0] - previousPoint).GetLength();
		}

		return length;
	}

	public void Transform(Matrix4D m) {
		for (int i = 0, count = Count; i < count; i++)
			this[i] = m.Transform(this[i]);
	}

	public Polyline2D TransformTo2D(Matrix4D m) {
		int count = Count;
		Polyline2D result = new(count, Closed);
		for (int i = 0; i < count; i++)
			result.Add(m.TransformTo2D(this[i]));

		return result;
	}

	/// <summary>
	/// Compares point by point in order, so the same points in another order or rotation count as
	/// different; the closed flags are not compared.
	/// </summary>
	public static bool AreApproxEqual(Polyline3D a, Polyline3D b, double precision) {
		if (a.Count != b.Count)
			return false;

		for (int i = 0; i < a.Count; i++)
			if (!Point3D.AreApproxEqual(a[i], b[i], precision))
				return false;

		return true;
	}
}
