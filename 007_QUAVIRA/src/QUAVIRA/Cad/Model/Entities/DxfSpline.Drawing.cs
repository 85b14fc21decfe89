using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfSpline
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfSpline()
		{
		}

		/// <summary>
		/// Constructor taking the degree.
		/// </summary>
		public DxfSpline( int degree )
		{
			degree_ = degree;
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// The parameters of <paramref name="points"/> for interpolation, from 0 to 1: by chord
		/// length, by its square root, or evenly spaced.
		/// </summary>
		static double[] GetParameters( KnotParameterization parameterization, IList<Point3D> points )
		{
			int count = points.Count;
			double[] parameters = new double[count];
			for ( int i = 1; i < count; ++i )
			{
				double step;
				switch ( parameterization )
				{
					case KnotParameterization.SquareRoot:
						step = System.Math.Sqrt( ( points[i] - points[i - 1] ).GetLength() );
						break;
					case KnotParameterization.Uniform:
						step = 1;
						break;
					default:
						step = ( points[i] - points[i - 1] ).GetLength();
						break;
				}
				parameters[i] = parameters[i - 1] + step;
			}
			double total = parameters[count - 1];
			for ( int i = 1; i < count; ++i )
				parameters[i] = total == 0 ? (double)i / ( count - 1 ) : parameters[i] / total;
			return parameters;
		}

		/// <summary>
		/// The cubic spline through <paramref name="fitPoints"/> (at least two) whose ends run
		/// along the given tangent directions; the points are parameterized as
		/// <paramref name="parameterization"/> says. Null when the system can't be solved.
		/// </summary>
		internal static BSplineCurve3D InterpolateFitPoints( KnotParameterization parameterization, IList<Point3D> fitPoints, Vector3D startTangent, Vector3D endTangent )
		{
			const int degree = 3;
			double[] parameters = GetParameters( parameterization, fitPoints );
			List<double> knots = new List<double>();
			for ( int i = 0; i <= degree; ++i )
				knots.Add( 0 );
			for ( int i = 1; i < fitPoints.Count - 1; ++i )
				knots.Add( parameters[i] );
			for ( int i = 0; i <= degree; ++i )
				knots.Add( 1 );
			// The derivative along a parameter running from 0 to 1 is about the curve's length.
			double length = 0;
			for ( int i = 1; i < fitPoints.Count; ++i )
				length += ( fitPoints[i] - fitPoints[i - 1] ).GetLength();
			IList<Point3D> controlPoints = BSplineCurve3D.Interpolate( fitPoints, length * startTangent.GetUnit(), length * endTangent.GetUnit(), degree, knots, parameters, 1e-12 );
			return controlPoints == null ? null : new BSplineCurve3D( degree, knots, controlPoints );
		}

		/// <summary>
		/// The end tangents to interpolate with: the given ones, else the directions of the first
		/// and last chords.
		/// </summary>
		void GetFitTangents( out Vector3D start, out Vector3D end )
		{
			int last = fitPoints_.Count - 1;
			start = startTangent_.GetLength() > 0 ? startTangent_ : fitPoints_[1] - fitPoints_[0];
			end = endTangent_.GetLength() > 0 ? endTangent_ : fitPoints_[last] - fitPoints_[last - 1];
		}

		/// <summary>
		/// Fills the control points and knots of a spline given by fit points alone, a cubic
		/// through them. False when there are fewer than two fit points or no solution.
		/// </summary>
		public bool UpdateSplineFromFitPoints()
		{
			if ( fitPoints_.Count < 2 )
				return false;
			Vector3D start, end;
			GetFitTangents( out start, out end );
			BSplineCurve3D curve = InterpolateFitPoints( knotParameterization_, fitPoints_, start, end );
			if ( curve == null )
				return false;
			degree_ = curve.Degree;
			controlPoints_.Clear();
			controlPoints_.AddRange( curve.ControlPoints );
			knots_.Clear();
			knots_.AddRange( curve.Knots );
			weights_.Clear();
			rational_ = false;
			return true;
		}

		/// <summary>
		/// The point at <paramref name="u"/> of the curve given by the degree, knots, control
		/// points and, for a rational spline, weights.
		/// </summary>
		static Point3D Evaluate( int degree, IList<double> knots, IList<Point3D> controlPoints, IList<double> weights, double u, double[] basis )
		{
			int span = BSplineUtilD.GetKnotSpanIndex( u, degree, knots, controlPoints.Count );
			BSplineUtilD.EvaluateBasisFunctions( span, u, degree, knots, basis );
			double x = 0, y = 0, z = 0, w = 0;
			for ( int i = 0; i <= degree; ++i )
			{
				int index = span - degree + i;
				double weight = weights != null && index < weights.Count ? weights[index] : 1;
				double factor = basis[i] * weight;
				Point3D point = controlPoints[index];
				x += factor * point.X;
				y += factor * point.Y;
				z += factor * point.Z;
				w += factor;
			}
			return w == 0 ? controlPoints[span - degree] : new Point3D( x / w, y / w, z / w );
		}

		/// <summary>
		/// The flattened curve: the B-spline of the control points, or the cubic through the fit
		/// points when there are none, or the fit points joined by lines.
		/// </summary>
		internal IList<Polyline3D> GetWcsPolylines( DrawContext context )
		{
			int degree = degree_;
			IList<Point3D> controlPoints = controlPoints_;
			IList<double> knots = knots_;
			IList<double> weights = rational_ ? weights_ : null;
			Polyline3D curve = new Polyline3D( closed_ );
			if ( controlPoints.Count == 0 && fitPoints_.Count >= 2 )
			{
				Vector3D start, end;
				GetFitTangents( out start, out end );
				BSplineCurve3D fitted = InterpolateFitPoints( knotParameterization_, fitPoints_, start, end );
				if ( fitted == null )
					return new Polyline3D[] { new Polyline3D( closed_, fitPoints_ ) };
				degree = fitted.Degree;
				controlPoints = fitted.ControlPoints;
				knots = fitted.Knots;
				weights = null;
			}
			if ( degree < 1 || controlPoints.Count <= degree || knots.Count != controlPoints.Count + degree + 1 )
				return new Polyline3D[] { new Polyline3D( closed_, controlPoints.Count > 0 ? controlPoints : fitPoints_) };
			int perSpan = System.Math.Max( 4, EntityDrawingUtil.GetArcSegmentCount( context?.Config, 2 * System.Math.PI ) / 4 );
			double[] basis = new double[degree + 1];
			for ( int span = degree; span < controlPoints.Count; ++span )
			{
				double u0 = knots[span], u1 = knots[span + 1];
				if ( u1 <= u0 )
					continue;
				for ( int i = curve.Count == 0 ? 0 : 1; i <= perSpan; ++i )
					curve.Add( Evaluate( degree, knots, controlPoints, weights, u0 + ( u1 - u0 ) * i / perSpan, basis ) );
			}
			if ( closed_ && curve.Count > 1 && curve[0] == curve[curve.Count - 1] )
				curve.RemoveAt( curve.Count - 1 );
			return new Polyline3D[] { curve };
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ) );
		}

		/// <summary>
		/// Moves the control and fit points with <paramref name="matrix"/>; the tangents and the
		/// normal turn with it.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			List<Point3D> oldControlPoints = new List<Point3D>( controlPoints_ ), oldFitPoints = new List<Point3D>( fitPoints_ );
			Vector3D oldStart = startTangent_, oldEnd = endTangent_, oldZAxis = zAxis_;
			for ( int i = 0; i < controlPoints_.Count; ++i )
				controlPoints_[i] = matrix.Transform( controlPoints_[i] );
			for ( int i = 0; i < fitPoints_.Count; ++i )
				fitPoints_[i] = matrix.Transform( fitPoints_[i] );
			if ( startTangent_.GetLength() > 0 )
				startTangent_ = matrix.Transform( startTangent_ ).GetUnit();
			if ( endTangent_.GetLength() > 0 )
				endTangent_ = matrix.Transform( endTangent_ ).GetUnit();
			Vector3D z = matrix.Transform( zAxis_ );
			if ( z.GetLength() > 0 )
				zAxis_ = z.GetUnit();
			if ( undoGroup != null )
			{
				List<Point3D> newControlPoints = new List<Point3D>( controlPoints_ ), newFitPoints = new List<Point3D>( fitPoints_ );
				Vector3D newStart = startTangent_, newEnd = endTangent_, newZAxis = zAxis_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { Restore( newControlPoints, newFitPoints ); startTangent_ = newStart; endTangent_ = newEnd; zAxis_ = newZAxis; },
					() => { Restore( oldControlPoints, oldFitPoints ); startTangent_ = oldStart; endTangent_ = oldEnd; zAxis_ = oldZAxis; } ) );
			}
		}

		void Restore( List<Point3D> controlPoints, List<Point3D> fitPoints )
		{
			controlPoints_.Clear();
			controlPoints_.AddRange( controlPoints );
			fitPoints_.Clear();
			fitPoints_.AddRange( fitPoints );
		}
	}
}
