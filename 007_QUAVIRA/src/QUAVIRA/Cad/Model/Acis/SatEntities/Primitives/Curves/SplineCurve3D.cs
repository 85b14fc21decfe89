using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves {
	/// <summary>
	/// A B-spline curve in space, rational when it has weights, as a SAT spline stores it.
	/// </summary>
	public class SplineCurve3D {
		private readonly KnotVector knotInfo_;
		private readonly Point3D[] controlPoints_;
		private readonly double[] weights_;

		public SplineCurve3D( int degree, double[] knots, Point3D[] controlPoints )
			: this( degree, knots, controlPoints, null ) {
		}

		public SplineCurve3D( int degree, double[] knots, Point3D[] controlPoints, double[] weights ) {
			knotInfo_ = new KnotVector( degree, knots );
			controlPoints_ = controlPoints;
			weights_ = weights;
		}

		public KnotVector KnotInfo {
			get { return knotInfo_; }
		}

		public Point3D[] ControlPoints {
			get { return controlPoints_; }
		}

		/// <summary>
		/// The weights of the control points; null for a non-rational curve.
		/// </summary>
		public double[] Weights {
			get { return weights_; }
		}

		public Bounds3D ControlPolygonBounds {
			get {
				Bounds3D bounds = new Bounds3D();
				bounds.Update( controlPoints_ );
				return bounds;
			}
		}

		/// <summary>
		/// Points along the curve, from its start to its end, such that no chord between two of them
		/// strays more than <paramref name="maxDeviation"/> from the curve at its middle. A knot
		/// span is halved until this holds or its piece is shorter than
		/// <paramref name="minimumStep"/> times the span.
		/// </summary>
		public Point3D[] CreateFitPoints( double maxDeviation, double minimumStep ) {
			int degree = knotInfo_.Degree;
			double[] knots = knotInfo_.Knots;
			List<Point3D> points = new List<Point3D>();
			if ( controlPoints_.Length == 0 ) {
				return points.ToArray();
			}
			double start = knots[ degree ];
			points.Add( Evaluate( start ) );
			for ( int i = degree + 1; i < controlPoints_.Length + 1; i++ ) {
				double end = knots[ i ];
				if ( end > start ) {
					AddFitPoints( start, points[ points.Count - 1 ], end, Evaluate( end ), maxDeviation,
						minimumStep * ( end - start ), points );
					start = end;
				}
			}
			return points.ToArray();
		}

		private void AddFitPoints( double u0, Point3D p0, double u1, Point3D p1, double maxDeviation,
			double minimumStep, List<Point3D> points ) {
			double u = 0.5 * ( u0 + u1 );
			Point3D p = Evaluate( u );
			Vector3D chord = p1 - p0;
			Vector3D offset = p - p0;
			double length = chord.GetLength();
			double deviation = length == 0.0 ? offset.GetLength()
				: Vector3D.CrossProduct( chord, offset ).GetLength() / length;
			if ( deviation > maxDeviation && u1 - u0 > minimumStep ) {
				AddFitPoints( u0, p0, u, p, maxDeviation, minimumStep, points );
				AddFitPoints( u, p, u1, p1, maxDeviation, minimumStep, points );
			}
			else {
				points.Add( p1 );
			}
		}

		/// <summary>
		/// De Boor's algorithm on the weighted control points.
		/// </summary>
		private Point3D Evaluate( double u ) {
			int degree = knotInfo_.Degree;
			double[] knots = knotInfo_.Knots;
			int span = degree;
			while ( span < controlPoints_.Length - 1 && u >= knots[ span + 1 ] ) {
				span++;
			}
			Vector4D[] d = new Vector4D[ degree + 1 ];
			for ( int j = 0; j <= degree; j++ ) {
				int i = span - degree + j;
				double weight = weights_ == null ? 1.0 : weights_[ i ];
				d[ j ] = new Vector4D( controlPoints_[ i ].X * weight, controlPoints_[ i ].Y * weight,
					controlPoints_[ i ].Z * weight, weight );
			}
			for ( int r = 1; r <= degree; r++ ) {
				for ( int j = degree; j >= r; j-- ) {
					int i = span - degree + j;
					double range = knots[ i + degree - r + 1 ] - knots[ i ];
					double alpha = range == 0.0 ? 0.0 : ( u - knots[ i ] ) / range;
					d[ j ] = d[ j - 1 ] * ( 1.0 - alpha ) + d[ j ] * alpha;
				}
			}
			Vector4D result = d[ degree ];
			return new Point3D( result.X / result.W, result.Y / result.W, result.Z / result.W );
		}

		/// <summary>
		/// The degree and the full knot vector of a spline.
		/// </summary>
		public class KnotVector {
			private readonly int degree_;
			private readonly double[] knots_;

			public KnotVector( int degree, double[] knots ) {
				degree_ = degree;
				knots_ = knots;
			}

			public int Degree {
				get { return degree_; }
			}

			public double[] Knots {
				get { return knots_; }
			}
		}
	}
}
