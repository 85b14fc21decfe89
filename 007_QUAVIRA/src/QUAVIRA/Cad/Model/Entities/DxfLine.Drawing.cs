using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfLine
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfLine()
		{
		}

		/// <summary>
		/// Constructor taking the end points.
		/// </summary>
		public DxfLine( Point3D start, Point3D end )
		{
			start_ = start;
			end_ = end;
		}

		/// <summary>
		/// Constructor taking the end points in the XY plane.
		/// </summary>
		public DxfLine( Point2D start, Point2D end )
			: this( (Point3D)start, (Point3D)end )
		{
		}

		/// <summary>
		/// Constructor taking the colour and the end points in the XY plane.
		/// </summary>
		public DxfLine( EntityColor color, Point2D start, Point2D end )
			: this( start, end )
		{
			Color = color;
		}

		/// <summary>
		/// The line, and with a thickness the copy moved along <see cref="ZAxis"/> and the lines
		/// joining the two.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines()
		{
			List<Polyline3D> polylines = new List<Polyline3D>();
			polylines.Add( new Polyline3D( start_, end_ ) );
			if ( thickness_ != 0 )
			{
				Vector3D extrusion = thickness_ * zAxis_;
				polylines.Add( new Polyline3D( start_ + extrusion, end_ + extrusion ) );
				polylines.Add( new Polyline3D( start_, start_ + extrusion ) );
				polylines.Add( new Polyline3D( end_, end_ + extrusion ) );
			}
			return polylines;
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines(), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines(), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines() );
		}

		/// <summary>
		/// Transforms the end points with <paramref name="matrix"/>; the thickness scales with the
		/// extrusion direction.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldStart = start_;
			Point3D oldEnd = end_;
			Vector3D oldZAxis = zAxis_;
			double oldThickness = thickness_;
			start_ = matrix.Transform( start_ );
			end_ = matrix.Transform( end_ );
			Vector3D z = matrix.Transform( zAxis_ );
			thickness_ *= z.GetLength();
			zAxis_ = z.GetUnit();
			if ( undoGroup != null )
			{
				Point3D newStart = start_, newEnd = end_;
				Vector3D newZAxis = zAxis_;
				double newThickness = thickness_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { start_ = newStart; end_ = newEnd; zAxis_ = newZAxis; thickness_ = newThickness; },
					() => { start_ = oldStart; end_ = oldEnd; zAxis_ = oldZAxis; thickness_ = oldThickness; } ) );
			}
		}
	}
}
