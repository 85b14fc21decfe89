using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfPolyline2D
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfPolyline2D()
		{
		}

		/// <summary>
		/// Constructor taking the vertices.
		/// </summary>
		public DxfPolyline2D( IEnumerable<DxfVertex2D> vertices )
		{
			vertices_.AddRange( vertices );
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "POLYLINE";

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this polyline with its vertices.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfPolyline2D clone = (DxfPolyline2D)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolyline2D();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/>, the vertices cloned.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfPolyline2D other = (DxfPolyline2D)from;
			vertices_.Clear();
			foreach ( DxfVertex2D vertex in other.vertices_ )
				vertices_.Add( (DxfVertex2D)vertex.Clone( cloneContext ) );
		}

		/// <inheritdoc />
		internal override void GetSegmentPolylines( DrawContext context, ILineTypeScaler lineTypeScaler,
			out IList<IList<Polyline2D>> bodies, out IList<IList<Polyline2D>> isBDividing,
			out IList<FlatShape4D> flatShapes, out bool hasHoles )
		{
			EntityDrawingUtil.GetSegmentPolylines( context, vertices_, Closed, DefaultStartWidth, DefaultEndWidth,
				!AreAllWidthsZero( vertices_ ), Transform, out bodies, out isBDividing, out flatShapes, out hasHoles );
		}

		/// <inheritdoc />
		internal override void GetSegmentPolylines( DrawContext context, ILineTypeScaler lineTypeScaler,
			out IList<IList<Polyline2D2N>> bodies, out IList<IList<Polyline2D2N>> isBDividing,
			out IList<FlatShape4D> flatShapes, out bool hasHoles )
		{
			EntityDrawingUtil.GetSegmentPolylines( context, vertices_, Closed, DefaultStartWidth, DefaultEndWidth,
				!AreAllWidthsZero( vertices_ ), Transform, out bodies, out isBDividing, out flatShapes, out hasHoles );
		}

		/// <inheritdoc />
		public override IList<Polygon2D> GetClipBoundary( GraphicsConfig graphicsConfig )
		{
			return EntityDrawingUtil.GetClipBoundary( graphicsConfig, vertices_, Closed, Transform );
		}

		/// <summary>
		/// Transforms the polyline's plane, widths and thickness, and carries the vertices into
		/// its new coordinate system.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Matrix4D transform;
			TransformWithUndo( matrix, undoGroup, out transform );
			foreach ( DxfVertex2D vertex in vertices_ )
				vertex.TransformMe( config, transform, undoGroup );
		}

		/// <summary>
		/// The vertices, in world coordinates, as control points.
		/// </summary>
		public override IControlPointCollection InteractionControlPoints => new VertexControlPoints( this );

		/// <summary>
		/// The vertices of a polyline as control points: positions carried between the
		/// polyline's coordinate system and world coordinates; vertices can be added and removed.
		/// </summary>
		class VertexControlPoints : IControlPointCollection
		{
			public VertexControlPoints( DxfPolyline2D polyline )
			{
				polyline_ = polyline;
			}

			public int Count => polyline_.vertices_.Count;

			public bool IsCountFixed => false;

			public Point3D Get( int index )
			{
				return polyline_.Transform.TransformTo3D( polyline_.vertices_[index].Position );
			}

			public void Set( int index, Point3D controlPoint )
			{
				polyline_.vertices_[index].Position = polyline_.Transform.GetInverse().TransformTo2D( controlPoint );
			}

			public string GetDescription( int index )
			{
				return CreateInteractor.DefaultControlPoint.Instance.Description;
			}

			public PointDisplayType GetDisplayType( int index )
			{
				return PointDisplayType.Default;
			}

			public void Insert( int index )
			{
				Point2D position = polyline_.vertices_.Count == 0 ? Point2D.Zero : polyline_.vertices_[System.Math.Min( index, polyline_.vertices_.Count - 1 )].Position;
				polyline_.vertices_.Insert( index, new DxfVertex2D( position ) );
			}

			public void RemoveAt( int index )
			{
				polyline_.vertices_.RemoveAt( index );
			}

			readonly DxfPolyline2D polyline_;
		}
	}
}
