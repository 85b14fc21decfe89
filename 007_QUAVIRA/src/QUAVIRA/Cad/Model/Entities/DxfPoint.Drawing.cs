using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfPoint
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfPoint()
		{
		}

		/// <summary>
		/// Constructor taking the position (world coordinates).
		/// </summary>
		public DxfPoint( Point3D position )
		{
			position_ = position;
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// The symbol of the drawing's point display mode and size ($PDMODE, $PDSIZE): a size of
		/// zero takes 5 percent of the drawing limits' height, a negative size that percentage.
		/// <paramref name="transform"/> carries the symbol to the position, in the plane of
		/// <see cref="ZAxis"/> turned by <see cref="XAxisAngle"/>.
		/// </summary>
		IShape2D GetShape( DrawContext context, out Matrix4D transform )
		{
			PointDisplayMode mode = PointDisplayMode.Point;
			double size = 0;
			double limitsHeight = 9;
			DxfModel model = context?.Model;
			if ( model != null )
			{
				mode = model.Header.PointDisplayMode;
				size = model.Header.PointDisplaySize;
				limitsHeight = model.Header.LimitsMax.Y - model.Header.LimitsMin.Y;
			}
			if ( size <= 0 )
				size = ( size == 0 ? 0.05 : -size / 100 ) * limitsHeight;
			Matrix4D toWcs = DxfUtil.GetToWCSTransform( zAxis_ );
			transform = Transformation4D.Translation( (Vector3D)position_ ) * toWcs * EntityDrawingUtil.RotateZ( xAxisAngle_ );
			return PointShapes.CreatePointShape( mode, size );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			Matrix4D transform;
			IShape2D shape = GetShape( context, out transform );
			EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory ).DrawPath( shape, transform, EntityDrawingUtil.GetColor( this ), false, false, thickness_ );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			Matrix4D transform;
			IShape2D shape = GetShape( context, out transform );
			EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory ).DrawPath( shape, transform, EntityDrawingUtil.GetColor( this ), false, false, thickness_ );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			Matrix4D transform;
			IShape2D shape = GetShape( context, out transform );
			EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory, false ).DrawPath( shape, transform, EntityDrawingUtil.GetColor( this ), false, false, thickness_ );
		}

		/// <summary>
		/// Moves the position with <paramref name="matrix"/>; the normal follows, and the
		/// thickness scales along it.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldPosition = position_;
			Vector3D oldZAxis = zAxis_;
			double oldThickness = thickness_;
			position_ = matrix.Transform( position_ );
			Vector3D z = matrix.Transform( zAxis_ );
			thickness_ *= z.GetLength();
			zAxis_ = z.GetUnit();
			if ( undoGroup != null )
			{
				Point3D newPosition = position_;
				Vector3D newZAxis = zAxis_;
				double newThickness = thickness_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { position_ = newPosition; zAxis_ = newZAxis; thickness_ = newThickness; },
					() => { position_ = oldPosition; zAxis_ = oldZAxis; thickness_ = oldThickness; } ) );
			}
		}
	}
}
