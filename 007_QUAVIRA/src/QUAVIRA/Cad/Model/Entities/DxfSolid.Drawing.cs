using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfSolid
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfSolid()
		{
		}

		/// <summary>
		/// From the solid's coordinate system (given by <see cref="ZAxis"/>) to world
		/// coordinates.
		/// </summary>
		public override Matrix4D Transform => DxfUtil.GetToWCSTransform( zAxis_ );

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// The outline in world coordinates: the corners in the order 1, 2, 4, 3 (a solid's third
		/// and fourth corners lie crosswise), a triangle when the last two coincide or there are
		/// only three; with a thickness also its extruded copy and the joining lines.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines()
		{
			Matrix4D toWcs = Transform;
			Polyline3D outline = new Polyline3D( 4, points_.Count > 2 );
			if ( points_.Count > 0 )
				outline.Add( toWcs.Transform( points_[0] ) );
			if ( points_.Count > 1 )
				outline.Add( toWcs.Transform( points_[1] ) );
			if ( points_.Count > 3 && points_[3] != points_[2] )
				outline.Add( toWcs.Transform( points_[3] ) );
			if ( points_.Count > 2 )
				outline.Add( toWcs.Transform( points_[2] ) );
			return EntityDrawingUtil.Extrude( new Polyline3D[] { outline }, thickness_, zAxis_ );
		}

		/// <summary>
		/// A solid is filled unless the drawing's fill mode ($FILLMODE) is off.
		/// </summary>
		static bool IsFilled( DrawContext context )
		{
			return context.Model == null || context.Model.Header.FillMode;
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines(), IsFilled( context ) );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines(), IsFilled( context ) );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			if ( IsFilled( context ) )
				EntityDrawingUtil.DrawFilled( this, context, graphicsFactory, GetWcsPolylines() );
			else
				EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines() );
		}

		/// <summary>
		/// Carries the corners into the coordinate system of the transformed normal; the
		/// thickness scales along it.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			List<Point3D> oldPoints = new List<Point3D>( points_ );
			Vector3D oldZAxis = zAxis_;
			double oldThickness = thickness_;
			Matrix4D oldToWcs = Transform;
			Vector3D z = matrix.Transform( zAxis_ );
			zAxis_ = Vector3D.CrossProduct( matrix.Transform( oldToWcs.Transform( Vector3D.XAxis ) ), matrix.Transform( oldToWcs.Transform( Vector3D.YAxis ) ) ).GetUnit();
			thickness_ *= Vector3D.DotProduct( z, zAxis_ );
			Matrix4D toNew = Transform.GetInverse() * matrix * oldToWcs;
			for ( int i = 0; i < points_.Count; ++i )
				points_[i] = toNew.Transform( points_[i] );
			if ( undoGroup != null )
			{
				List<Point3D> newPoints = new List<Point3D>( points_ );
				Vector3D newZAxis = zAxis_;
				double newThickness = thickness_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { points_.Clear(); points_.AddRange( newPoints ); zAxis_ = newZAxis; thickness_ = newThickness; },
					() => { points_.Clear(); points_.AddRange( oldPoints ); zAxis_ = oldZAxis; thickness_ = oldThickness; } ) );
			}
		}
	}
}
