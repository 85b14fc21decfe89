using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfLeader
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfLeader()
		{
		}

		/// <summary>
		/// Constructor taking the dimension style that gives the arrow.
		/// </summary>
		public DxfLeader( DxfDimensionStyle dimensionStyle )
		{
			dimensionStyle_ = dimensionStyle;
		}

		/// <summary>
		/// Constructor taking the model, whose current dimension style the leader takes.
		/// </summary>
		public DxfLeader( DxfModel model )
			: this( model.CurrentDimensionStyle )
		{
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// Sets <see cref="HasHookLine"/> from the geometry: a leader to a text annotation whose
		/// last segment runs along the horizontal direction ends in a hook line.
		/// </summary>
		internal void UpdateHookLine()
		{
			hasHookLine_ = false;
			int count = vertices_.Count;
			if ( count < 2 || creationType_ != LeaderCreationType.CreatedWithTextAnnotation )
				return;
			Vector3D last = vertices_[count - 1] - vertices_[count - 2];
			double length = last.GetLength() * horizontalDirection_.GetLength();
			hasHookLine_ = length > 0 && Vector3D.CrossProduct( last, horizontalDirection_ ).GetLength() <= 1e-9 * length;
		}

		/// <summary>
		/// The arrow size: the dimension style's, times its overall scale.
		/// </summary>
		double GetArrowSize()
		{
			if ( dimensionStyle_ == null )
				return 0.18;
			double scale = dimensionStyle_.ScaleFactor == 0 ? 1 : dimensionStyle_.ScaleFactor;
			return dimensionStyle_.ArrowSize * scale;
		}

		/// <summary>
		/// The leader line through the vertices (a spline through them for a splined leader),
		/// and the outline of the arrow head at the first vertex.
		/// </summary>
		void GetWcsPolylines( DrawContext context, out IList<Polyline3D> lines, out IList<Polyline3D> arrow )
		{
			lines = new List<Polyline3D>();
			arrow = new List<Polyline3D>();
			if ( vertices_.Count < 2 )
				return;
			Polyline3D path = null;
			if ( pathType_ == LeaderPathType.Spline && vertices_.Count > 2 )
			{
				BSplineCurve3D curve = DxfSpline.InterpolateFitPoints( KnotParameterization.Chord, vertices_,
					vertices_[1] - vertices_[0], vertices_[vertices_.Count - 1] - vertices_[vertices_.Count - 2] );
				if ( curve != null )
				{
					path = new Polyline3D();
					curve.Render( context?.Config == null ? 1e-3 : context.Config.ShapeFlattenEpsilon, false, point => path.Add( point ), true );
				}
			}
			lines.Add( path ?? new Polyline3D( vertices_ ) );
			double size = GetArrowSize();
			Vector3D direction = vertices_[0] - vertices_[1];
			if ( arrowHeadEnabled_ && size > 0 && direction.GetLength() > 0 )
			{
				direction = direction.GetUnit();
				Vector3D side = Vector3D.CrossProduct( zAxis_, direction ).GetUnit() * ( size / 6 );
				Point3D back = vertices_[0] - direction * size;
				arrow.Add( new Polyline3D( true, vertices_[0], back + side, back - side ) );
			}
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			IList<Polyline3D> lines, arrow;
			GetWcsPolylines( context, out lines, out arrow );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, lines, false );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, arrow, true );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			IList<Polyline3D> lines, arrow;
			GetWcsPolylines( context, out lines, out arrow );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, lines, false );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, arrow, true );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			IList<Polyline3D> lines, arrow;
			GetWcsPolylines( context, out lines, out arrow );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, lines );
			EntityDrawingUtil.DrawFilled( this, context, graphicsFactory, arrow );
		}

		/// <summary>
		/// Moves the vertices and the origin with <paramref name="matrix"/>; the normal, the
		/// horizontal direction and the offsets turn with it.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			List<Point3D> oldVertices = new List<Point3D>( vertices_ );
			Point3D oldOrigin = origin_;
			Vector3D oldZAxis = zAxis_, oldHorizontal = horizontalDirection_, oldBlockOffset = lastVertexOffsetFromBlock_, oldAnnotationOffset = lastVertexOffsetFromAnnotation_;
			for ( int i = 0; i < vertices_.Count; ++i )
				vertices_[i] = matrix.Transform( vertices_[i] );
			origin_ = matrix.Transform( origin_ );
			zAxis_ = matrix.Transform( zAxis_ ).GetUnit();
			horizontalDirection_ = matrix.Transform( horizontalDirection_ ).GetUnit();
			lastVertexOffsetFromBlock_ = matrix.Transform( lastVertexOffsetFromBlock_ );
			lastVertexOffsetFromAnnotation_ = matrix.Transform( lastVertexOffsetFromAnnotation_ );
			if ( undoGroup != null )
			{
				List<Point3D> newVertices = new List<Point3D>( vertices_ );
				Point3D newOrigin = origin_;
				Vector3D newZAxis = zAxis_, newHorizontal = horizontalDirection_, newBlockOffset = lastVertexOffsetFromBlock_, newAnnotationOffset = lastVertexOffsetFromAnnotation_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { vertices_.Clear(); vertices_.AddRange( newVertices ); origin_ = newOrigin; zAxis_ = newZAxis; horizontalDirection_ = newHorizontal; lastVertexOffsetFromBlock_ = newBlockOffset; lastVertexOffsetFromAnnotation_ = newAnnotationOffset; },
					() => { vertices_.Clear(); vertices_.AddRange( oldVertices ); origin_ = oldOrigin; zAxis_ = oldZAxis; horizontalDirection_ = oldHorizontal; lastVertexOffsetFromBlock_ = oldBlockOffset; lastVertexOffsetFromAnnotation_ = oldAnnotationOffset; } ) );
			}
		}
	}
}
