using System;
using System.Collections.Generic;


namespace QUAVIRA.Math.Geometry {
	/// <summary>
	/// Class that defines an oriented rectangle, the sides can have different lengths. The 
	/// origin is the corner point of the two axes.
	/// </summary>
	[Serializable]
	public struct OrientedRectangle3D : IBounds3D {
		/// <summary>Defines an empty instance.</summary>
		public static readonly OrientedRectangle3D Empty = new OrientedRectangle3D(Point3D.Zero, Vector3D.Zero, Vector3D.Zero);

		/// <summary>Returns the origin of the oriented rectangle.</summary>
		public Point3D Origin;

		/// <summary>Returns the x axis of the rectangle.</summary>
		public Vector3D XAxis;

		/// <summary>Returns the y axis of the rectangle.</summary>
		public Vector3D YAxis;

		/// <summary>Returns the corner point given by Origin+YAxis.</summary>
		public Point3D TopLeft => Origin + YAxis;

		/// <summary>Returns the point given by Origin+XAxis.</summary>
		public Point3D BottomRight => Origin + XAxis;

		/// <summary>Returns the corner point given by Origin + XAxis + YAxis.</summary>
		public Point3D TopRight => Origin + XAxis + YAxis;

		/// <summary>Initializes the new instance.</summary>
		/// <param name="origin">Origin corner.</param>
		/// <param name="xaxis">Vector along one side of the rectangle.</param>
		/// <param name="yaxis">Vector along the other side of the rectangle.</param>
		public OrientedRectangle3D( Point3D origin, Vector3D xaxis, Vector3D yaxis) {
			Origin = origin;
			XAxis = xaxis;
			YAxis = yaxis;
		}

		/// <summary>Initializes the new instance.</summary>
		/// <param name="origin">Origin corner.</param>
		/// <param name="p1">Corner point one.</param>
		/// <param name="p2">Corner point two. Either use two neighbours of <pararef name="origin"/> or two points opposite of <pararef name="origin"/>.</param>
		public OrientedRectangle3D( Point3D origin, Point3D p1, Point3D p2) {
			Origin = origin;
			XAxis = p1 - origin;
			// Collinear or coincident points leave no plane, so YAxis stays zero and the rectangle
			// is a segment or a point.
			if ((Vector3D.CrossProduct( p1 - origin, p2 - origin)) == Vector3D.Zero) {
				YAxis = Vector3D.Zero;
				return;
			}
			// Cross of the normal with XAxis lies in the plane and is perpendicular to XAxis, so
			// YAxis becomes the part of p2 - origin square to XAxis. This is why either a
			// neighbour or the opposite corner works as p2. For origin (0,0,0), p1 (2,0,0) and p2
			// (3,1,0), YAxis is (0,1,0).
			Vector3D zv = Vector3D.CrossProduct(Vector3D.CrossProduct(p1 - origin, p2 - origin), XAxis);
			Vector3D uv = zv.GetUnit();
			YAxis = Vector3D.DotProduct(p2 - origin, uv)*uv;
		}

		/// <summary>Initializes the new instance.</summary>
		/// <param name="bounds">2D bounds to transform to 3D.</param>
		/// <param name="m">Transformation.</param>
		public OrientedRectangle3D( Bounds2D bounds, Matrix4D m) {
			Vector2D delta = bounds.Delta;
			// bounds.Min becomes the origin, and the axes are the transformed spans of the width
			// and the height.
			Origin = m.TransformTo3D( bounds.Min);
			YAxis = m.TransformTo3D( delta.Y*Vector2D.YAxis);
			XAxis = m.TransformTo3D( delta.X*Vector2D.XAxis);
		}

		/// <summary>Initializes the new instance.</summary>
		/// <param name="bounds">2D bounds to transform to 3D.</param>
		public OrientedRectangle3D( Bounds2D bounds) {
			Vector2D delta = bounds.Delta;
			Origin = (Point3D)bounds.Min;
			YAxis = delta.Y*Vector3D.YAxis;
			XAxis = delta.X*Vector3D.XAxis;
		}

		/// <summary>Converts the oriented rectangle to a polygon.</summary>
		public Polygon3D ToPolygon3D() {
			// The corners go around the rectangle in this order, and every CollectCorners overload
			// keeps the same order.
			return new Polygon3D( new Point3D[] {Origin, BottomRight, TopRight, TopLeft});
		}

		/// <summary>Returns true if the point is inside the oriented rectangle.</summary>
		/// <param name="point">Input point.</param>
		/// <param name="precision">Precision used to compare the point with the sides.</param>
		public bool IsInside( Point3D point, double precision) {
			Vector3D vec = point - Origin;
			// alpha is the projected distance times xleng, because XAxis is not normalized. The
			// limits below are scaled the same way. For an XAxis of length 4 and precision 0.1,
			// alpha must lie in [-0.4, 16.4], which is a projected distance of -0.1 to 4.1.
			double alpha = Vector3D.DotProduct( vec, XAxis);
			double xleng = XAxis.GetLength();
			// A zero XAxis gives xleng 0, so both limits are 0 and alpha is 0, and the test
			// passes.
			if (alpha < -precision*xleng) {
				return false;
			}
			if (alpha > (xleng + precision)*xleng) {
				return false;
			}
			double beta = Vector3D.DotProduct( vec, YAxis);
			double yleng = YAxis.GetLength();
			if (beta > (yleng + precision)*yleng) {
				return false;
			}
			if (beta < -precision*yleng) {
				return false;
			}
			// This checks the distance from the plane again, so a point off the plane is not
			// counted as on a side.
			Vector3D zv = Vector3D.CrossProduct( XAxis, YAxis);
			// gamma is the distance from the plane times the length of zv, so the tolerance is
			// scaled by zvl.
			double gamma = Vector3D.DotProduct( vec, zv);
			double zvl = zv.GetLength();
			if (!MathUtil.AreApproxEqual( 0, gamma, precision*zvl)) {
				return false;
			}
			return true;
		}

		/// <summary>Returns true if the point is on one of the sides of the oriented rectangle.</summary>
		/// <param name="point">Input point.</param>
		/// <param name="precision">Precision used to compare the point with the sides.</param>
		public bool IsOnSide( Point3D point, double precision) {
			Vector3D vec = point - Origin;
			double alpha = Vector3D.DotProduct( vec, XAxis);
			double xleng = XAxis.GetLength();
			if (alpha < -precision*xleng) {
				return false;
			}
			if (alpha > (xleng + precision)*xleng) {
				return false;
			}
			double beta = Vector3D.DotProduct( vec, YAxis);
			double yleng = YAxis.GetLength();
			if (beta > (yleng + precision)*yleng) {
				return false;
			}
			if (beta < -precision*yleng) {
				return false;
			}
			Vector3D zv = Vector3D.CrossProduct( XAxis, YAxis);
			double gamma = Vector3D.DotProduct( vec, zv);
			double zvl = zv.GetLength();
			if (!MathUtil.AreApproxEqual( 0, gamma, precision*zvl)) {
				return false;
			}
			// The far sides lie at alpha = xleng*xleng and beta = yleng*yleng, the squared
			// lengths, for the same scaling reason as in IsInside.
			if (MathUtil.AreApproxEqual( 0, alpha, precision*xleng) ||
				MathUtil.AreApproxEqual( xleng*xleng, alpha, precision*xleng) ||
				MathUtil.AreApproxEqual( 0, beta, precision*yleng) ||
				MathUtil.AreApproxEqual( yleng*yleng, beta, precision*yleng)) {
				return true;
			}
			return false;
		}
		
		/// <summary>Returns the corner points of the rectangle.</summary>
		public IList<Point3D> GetCorners() {
			// The corners come back in the same order as in ToPolygon3D.
			return ToPolygon3D();
		}

		/// <summary>Adds the corner points to the given list.</summary>
		public void CollectCorners( IList<Point3D> points) {
			points.Add( Origin);
			points.Add( BottomRight);
			points.Add( TopRight);
			points.Add( TopLeft);
		}

		/// <summary>Adds the corner points to the given list.</summary>
		public void CollectCorners( List<Point3D> points) {
			points.Add( Origin);
			points.Add( BottomRight);
			points.Add( TopRight);
			points.Add( TopLeft);
		}

		/// <summary>Adds the transformed corner points to the given list.</summary>
		public void CollectCorners( Matrix4D transform, IList<Point3D> points) {
			points.Add( transform.Transform( Origin));
			points.Add( transform.Transform( BottomRight));
			points.Add( transform.Transform( TopRight));
			points.Add( transform.Transform( TopLeft));
		}

		/// <summary>Passes each corner point to the given action.</summary>
		public void CollectCorners( Action<Point3D> addPoint) {
			addPoint( Origin);
			addPoint( BottomRight);
			addPoint( TopRight);
			addPoint( TopLeft);
		}

		/// <summary>Passes each transformed corner point to the given action.</summary>
		public void CollectCorners( Matrix4D transform, Action<Point3D> addPoint) {
			addPoint( transform.Transform( Origin));
			addPoint( transform.Transform( BottomRight));
			addPoint( transform.Transform( TopRight));
			addPoint( transform.Transform( TopLeft));
		}

		/// <summary>Returns the volume, which is always zero for a rectangle.</summary>
		public double GetVolume() {
			return 0;
		}

		/// <summary>Transforms the rectangle with the transformation matrix.</summary>
		/// <param name="transform">The transformation matrix.</param>
		public IBounds3D GetTransformedBounds( Matrix4D transform) {
			return new OrientedRectangle3D( transform.Transform( Origin), transform.Transform( XAxis), transform.Transform( YAxis));
		}

		/// <summary>Gets bounds expanded by a certain distance in each direction.</summary>
		/// <param name="delta">Expansion distance in each direction</param>
		public IBounds3D GetExpandedBounds( double delta) {
			// deal with degenerated cases
			Vector3D cross = Vector3D.CrossProduct( XAxis, YAxis);
			// A zero cross product means the axes are parallel or at least one of them is zero.
			if (cross == Vector3D.Zero) {
				// the rectangle is a line segment or a point
				if (XAxis != Vector3D.Zero && YAxis != Vector3D.Zero) {
					// Two parallel non-zero axes reduce the rectangle to one segment along XAxis
					// that covers all four corners.
					double s = Vector3D.DotProduct( YAxis, XAxis)/Vector3D.DotProduct( XAxis, XAxis);
					return new Segment3D( Origin + System.Math.Min( 0, s)*XAxis, Origin + (1 + System.Math.Max( 0, s))*XAxis).GetExpandedBounds( delta);
				}
				else if (XAxis != Vector3D.Zero) {
					return new Segment3D( Origin, Origin + XAxis).GetExpandedBounds( delta);
				}
				else if (YAxis != Vector3D.Zero) {
					return new Segment3D( Origin, Origin + YAxis).GetExpandedBounds( delta);
				}
				else {
					return Origin.GetExpandedBounds( delta);
				}
			}

			// otherwise the rectangle is a normal rectangle
			Vector3D unitNormal = cross.GetUnit();
			double yAxisLength = YAxis.GetLength();
			double xAxisLength = XAxis.GetLength();
			// The origin moves back by delta along each unit direction: along XAxis, along YAxis
			// and along the normal.
			Point3D newOrigin = Origin - (delta/xAxisLength)*XAxis - (delta/yAxisLength)*YAxis - delta*unitNormal;
			// The factor adds delta at both ends. A length of 4 with delta 1 gives a factor of 1.5
			// and a new length of 6.
			Vector3D newXAxis = XAxis * (1.0 + (2 * delta / xAxisLength)); 
			Vector3D newYAxis = YAxis * ( 1.0 + (2 * delta / yAxisLength));
			// The box thickness is 2*delta, centered on the rectangle's plane.
			Vector3D newZAxis = unitNormal * (2.0 * delta);
			return new OrientedBox3D( newOrigin, newXAxis, newYAxis, newZAxis);
		}

		/// <summary>Returns the major length -- big XAxis+YAxis.</summary>
		public double GetLength() {
			// This is the length of the diagonal from Origin to TopRight.
			return (XAxis + YAxis).GetLength();
		}

		/// <summary>Returns a corner position of the rectangle.</summary>
		public Point3D UnspecifiedCornerPosition => Origin;
	}
}
