using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Surface
{
	/// <summary>
	/// A point.
	/// </summary>
	public class Point : IPrimitive
	{
		public Point( Point3D position )
		{
			Position = position;
		}

		public Point3D Position { get; }
	}

	/// <summary>
	/// A line segment.
	/// </summary>
	public class Segment : IPrimitive
	{
		public Segment( Point3D start, Point3D end )
		{
			Start = start;
			End = end;
		}

		public Point3D Start { get; }

		public Point3D End { get; }
	}

	/// <summary>
	/// A polyline.
	/// </summary>
	public class Polyline3D : IPrimitive
	{
		private Polyline3D( IList<Point3D> points, bool closed )
		{
			Points = points;
			Closed = closed;
		}

		/// <summary>
		/// The primitive of the points of <paramref name="points"/>, closed as the polyline is.
		/// </summary>
		public static Polyline3D CreatePrimitive( IList<Point3D> points )
		{
			return new Polyline3D( points, points is QUAVIRA.Math.Geometry.Polyline3D polyline && polyline.Closed );
		}

		public static Polyline3D CreatePrimitive( IList<Point3D> points, bool closed )
		{
			return new Polyline3D( points, closed );
		}

		public IList<Point3D> Points { get; }

		public bool Closed { get; }
	}

	/// <summary>
	/// A triangle.
	/// </summary>
	public class Triangle : IPrimitive
	{
		public Triangle( Point3D p0, Point3D p1, Point3D p2 )
		{
			Points = new[] { p0, p1, p2 };
		}

		public Point3D[] Points { get; }
	}

	/// <summary>
	/// A triangle whose edges are drawn only where visible.
	/// </summary>
	public class TriangleWithEdges : Triangle
	{
		public TriangleWithEdges( Point3D p0, Point3D p1, Point3D p2, bool edge0Visible, bool edge1Visible, bool edge2Visible )
			: base( p0, p1, p2 )
		{
			EdgeVisibilities = new[] { edge0Visible, edge1Visible, edge2Visible };
		}

		public bool[] EdgeVisibilities { get; }
	}

	/// <summary>
	/// A quad of four points in order.
	/// </summary>
	public class Quad : IPrimitive
	{
		public Quad( Point3D p0, Point3D p1, Point3D p2, Point3D p3 )
		{
			Points = new[] { p0, p1, p2, p3 };
		}

		public Point3D[] Points { get; }
	}

	/// <summary>
	/// A quad whose edges are drawn only where visible.
	/// </summary>
	public class QuadWithEdges : Quad
	{
		public QuadWithEdges( Point3D p0, Point3D p1, Point3D p2, Point3D p3, bool edge0Visible, bool edge1Visible, bool edge2Visible, bool edge3Visible )
			: base( p0, p1, p2, p3 )
		{
			EdgeVisibilities = new[] { edge0Visible, edge1Visible, edge2Visible, edge3Visible };
		}

		public bool[] EdgeVisibilities { get; }
	}

	/// <summary>
	/// The quads between two polylines of as many points, all with one normal.
	/// </summary>
	public class QuadStrip1 : IPrimitive
	{
		public QuadStrip1( IList<Point3D> bottom, IList<Point3D> top, Vector3D normal, bool closed )
		{
			Bottom = bottom;
			Top = top;
			Normal = normal;
			Closed = closed;
		}

		public IList<Point3D> Bottom { get; }

		public IList<Point3D> Top { get; }

		public Vector3D Normal { get; }

		public bool Closed { get; }
	}

	/// <summary>
	/// The quads between two polylines from index Start to End, with a normal at each point.
	/// </summary>
	public class QuadStrip2 : IPrimitive
	{
		public QuadStrip2( IList<Point3D> bottom, IList<Point3D> top, IList<Vector3D> normals, int start, int end )
		{
			Bottom = bottom;
			Top = top;
			Normals = normals;
			Start = start;
			End = end;
		}

		public IList<Point3D> Bottom { get; }

		public IList<Point3D> Top { get; }

		public IList<Vector3D> Normals { get; }

		public int Start { get; }

		public int End { get; }
	}

	/// <summary>
	/// A 2D polyline with a point type of its own (wide, with normals, with extents), placed in
	/// 3D by a transform.
	/// </summary>
	public abstract class TransformedPolyline2D<T> : IPrimitive
	{
		protected TransformedPolyline2D( T polyline, Matrix4D transform )
		{
			Polyline = polyline;
			Transform = transform;
		}

		public T Polyline { get; }

		public Matrix4D Transform { get; }
	}

	/// <summary>
	/// A narrow polyline with extended points.
	/// </summary>
	public class Polyline2DE : TransformedPolyline2D<QUAVIRA.Math.Geometry.Polyline2DE>
	{
		public Polyline2DE( QUAVIRA.Math.Geometry.Polyline2DE polyline, Matrix4D transform )
			: base( polyline, transform )
		{
		}
	}

	/// <summary>
	/// A polyline with a normal at each point.
	/// </summary>
	public class Polyline2D2N : TransformedPolyline2D<QUAVIRA.Math.Geometry.Polyline2D2N>
	{
		public Polyline2D2N( QUAVIRA.Math.Geometry.Polyline2D2N polyline, Matrix4D transform )
			: base( polyline, transform )
		{
		}
	}

	/// <summary>
	/// A wide polyline with normals; <see cref="Filled"/> tells whether it is filled.
	/// </summary>
	public class Polyline2D2WN : TransformedPolyline2D<QUAVIRA.Math.Geometry.Polyline2D2WN>
	{
		public Polyline2D2WN( QUAVIRA.Math.Geometry.Polyline2D2WN polyline, bool filled, Matrix4D transform )
			: base( polyline, transform )
		{
			Filled = filled;
		}

		public bool Filled { get; }
	}

	/// <summary>
	/// The primitives that follow, up to <see cref="TextEnd"/>, draw a text.
	/// </summary>
	public class TextBegin : IPrimitive
	{
		public static readonly TextBegin Instance = new TextBegin();
	}

	/// <summary>
	/// Ends the primitives of a text.
	/// </summary>
	public class TextEnd : IPrimitive
	{
		public static readonly TextEnd Instance = new TextEnd();
	}
}
