using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfPolyline2DSpline
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfPolyline2DSpline()
		{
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
			DxfPolyline2DSpline clone = (DxfPolyline2DSpline)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolyline2DSpline();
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
			DxfPolyline2DSpline other = (DxfPolyline2DSpline)from;
			splineType_ = other.splineType_;
			approximationPoints_.Clear();
			foreach ( DxfVertex2D vertex in other.approximationPoints_ )
				approximationPoints_.Add( (DxfVertex2D)vertex.Clone( cloneContext ) );
			controlPoints_.Clear();
			foreach ( DxfVertex2D vertex in other.controlPoints_ )
				controlPoints_.Add( (DxfVertex2D)vertex.Clone( cloneContext ) );
		}

		/// <summary>
		/// The drawn vertices: the points that approximate the spline, else its frame.
		/// </summary>
		DxfVertex2DCollection DrawnVertices => approximationPoints_.Count > 0 ? approximationPoints_ : controlPoints_;

		/// <inheritdoc />
		internal override void GetSegmentPolylines( DrawContext context, ILineTypeScaler lineTypeScaler,
			out IList<IList<Polyline2D>> bodies, out IList<IList<Polyline2D>> isBDividing,
			out IList<FlatShape4D> flatShapes, out bool hasHoles )
		{
			DxfVertex2DCollection vertices = DrawnVertices;
			EntityDrawingUtil.GetSegmentPolylines( context, vertices, Closed, DefaultStartWidth, DefaultEndWidth,
				!AreAllWidthsZero( vertices ), Transform, out bodies, out isBDividing, out flatShapes, out hasHoles );
		}

		/// <inheritdoc />
		internal override void GetSegmentPolylines( DrawContext context, ILineTypeScaler lineTypeScaler,
			out IList<IList<Polyline2D2N>> bodies, out IList<IList<Polyline2D2N>> isBDividing,
			out IList<FlatShape4D> flatShapes, out bool hasHoles )
		{
			DxfVertex2DCollection vertices = DrawnVertices;
			EntityDrawingUtil.GetSegmentPolylines( context, vertices, Closed, DefaultStartWidth, DefaultEndWidth,
				!AreAllWidthsZero( vertices ), Transform, out bodies, out isBDividing, out flatShapes, out hasHoles );
		}

		/// <inheritdoc />
		public override IList<Polygon2D> GetClipBoundary( GraphicsConfig graphicsConfig )
		{
			return EntityDrawingUtil.GetClipBoundary( graphicsConfig, DrawnVertices, Closed, Transform );
		}

		/// <summary>
		/// Transforms the polyline's plane, widths and thickness, and carries the vertices into
		/// its new coordinate system.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Matrix4D transform;
			TransformWithUndo( matrix, undoGroup, out transform );
			foreach ( DxfVertex2D vertex in approximationPoints_ )
				vertex.TransformMe( config, transform, undoGroup );
			foreach ( DxfVertex2D vertex in controlPoints_ )
				vertex.TransformMe( config, transform, undoGroup );
		}
	}
}
