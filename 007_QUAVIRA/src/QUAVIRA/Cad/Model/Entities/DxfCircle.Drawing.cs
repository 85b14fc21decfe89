using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfCircle
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfCircle()
		{
		}

		/// <summary>
		/// Constructor taking the center (in the circle's coordinate system) and the radius.
		/// </summary>
		public DxfCircle( Point3D center, double radius )
		{
			center_ = center;
			radius_ = radius;
		}

		/// <summary>
		/// Constructor taking the center in the XY plane and the radius.
		/// </summary>
		public DxfCircle( Point2D center, double radius )
			: this( (Point3D)center, radius )
		{
		}

		/// <summary>
		/// From the circle's coordinate system (given by <see cref="ZAxis"/>) to world
		/// coordinates.
		/// </summary>
		public override Matrix4D Transform => DxfUtil.GetToWCSTransform( zAxis_ );

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// Start angle and sweep (radians, counter-clockwise) of the drawn curve: the full circle.
		/// </summary>
		internal virtual void GetAngles( out double startAngle, out double sweep )
		{
			startAngle = 0;
			sweep = 2 * System.Math.PI;
		}

		/// <summary>
		/// The flattened curve in world coordinates, and with a thickness its extruded copy and
		/// the lines joining the ends.
		/// </summary>
		internal IList<Polyline3D> GetWcsPolylines( DrawContext context )
		{
			double startAngle, sweep;
			GetAngles( out startAngle, out sweep );
			bool full = System.Math.Abs( sweep ) >= 2 * System.Math.PI;
			int n = EntityDrawingUtil.GetArcSegmentCount( context?.Config, sweep );
			Matrix4D toWcs = Transform;
			List<Polyline3D> polylines = new List<Polyline3D>();
			Polyline3D curve = new Polyline3D( n + 1, full );
			EntityDrawingUtil.AddArc( curve, toWcs * Transformation4D.Translation( 0, 0, center_.Z ), new Point2D( center_.X, center_.Y ), radius_, startAngle, sweep, n, true );
			if ( full )
				curve.RemoveAt( curve.Count - 1 );
			polylines.Add( curve );
			if ( thickness_ != 0 )
			{
				Vector3D extrusion = thickness_ * zAxis_;
				Polyline3D top = new Polyline3D( curve.Count, full );
				foreach ( Point3D point in curve )
					top.Add( point + extrusion );
				polylines.Add( top );
				if ( !full )
				{
					polylines.Add( new Polyline3D( curve[0], top[0] ) );
					polylines.Add( new Polyline3D( curve[curve.Count - 1], top[top.Count - 1] ) );
				}
			}
			return polylines;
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
		/// Transforms the circle with <paramref name="matrix"/>: the center moves, the radius
		/// scales with the matrix in the circle's plane, and a mirroring matrix turns the normal.
		/// A non-uniform scale in the plane keeps it a circle, with the mean scale.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldCenter = center_;
			double oldRadius = radius_, oldThickness = thickness_;
			Vector3D oldZAxis = zAxis_;
			Matrix4D oldToWcs = Transform;
			Point3D wcsCenter = oldToWcs.Transform( center_ );
			Vector3D xAxis = oldToWcs.Transform( Vector3D.XAxis );
			Vector3D yAxis = oldToWcs.Transform( Vector3D.YAxis );
			Vector3D newX = matrix.Transform( xAxis );
			Vector3D newY = matrix.Transform( yAxis );
			Vector3D newZ = Vector3D.CrossProduct( newX, newY );
			Vector3D z = matrix.Transform( zAxis_ );
			zAxis_ = newZ.GetUnit();
			radius_ *= System.Math.Sqrt( newZ.GetLength() );
			thickness_ *= Vector3D.DotProduct( z, zAxis_ );
			center_ = Transform.GetInverse().Transform( matrix.Transform( wcsCenter ) );
			OnTransformed( oldToWcs, matrix );
			if ( undoGroup != null )
			{
				Point3D newCenter = center_;
				double newRadius = radius_, newThickness = thickness_;
				Vector3D newZAxis = zAxis_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { center_ = newCenter; radius_ = newRadius; thickness_ = newThickness; zAxis_ = newZAxis; },
					() => { center_ = oldCenter; radius_ = oldRadius; thickness_ = oldThickness; zAxis_ = oldZAxis; } ) );
			}
		}

		/// <summary>
		/// Lets an arc carry its angles over to the new coordinate system after
		/// <see cref="TransformMe(TransformConfig, Matrix4D, CommandGroup)"/> moved the circle.
		/// </summary>
		internal virtual void OnTransformed( Matrix4D oldToWcs, Matrix4D matrix )
		{
		}
	}
}
