using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class Dxf3DFace
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Dxf3DFace()
		{
		}

		/// <summary>
		/// Which edges are hidden (DXF group 70); edge i runs from corner i to the next.
		/// </summary>
		public InvisibleEdgeFlags GetInvisibleEdgeFlags()
		{
			return invisibleEdgeFlags_;
		}

		/// <summary>
		/// Sets which edges are hidden.
		/// </summary>
		public void SetInvisibleEdgeFlags( InvisibleEdgeFlags flags )
		{
			invisibleEdgeFlags_ = flags;
		}

		/// <summary>
		/// The corners, the fourth left out when it repeats the third.
		/// </summary>
		List<Point3D> GetCorners()
		{
			List<Point3D> corners = new List<Point3D>( points_ );
			if ( corners.Count == 4 && corners[3] == corners[2] )
				corners.RemoveAt( 3 );
			return corners;
		}

		/// <summary>
		/// Whether edge <paramref name="index"/> (from corner index to the next) is drawn.
		/// </summary>
		bool IsEdgeVisible( int index, int cornerCount )
		{
			// A triangle's closing edge is the face's fourth edge (from the repeated corner).
			int flagIndex = cornerCount == 3 && index == 2 ? 3 : index;
			return ( (int)invisibleEdgeFlags_ & ( 1 << flagIndex ) ) == 0;
		}

		/// <summary>
		/// The visible edges, consecutive ones joined into one polyline; the whole outline
		/// closed when every edge shows.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines()
		{
			List<Point3D> corners = GetCorners();
			List<Polyline3D> polylines = new List<Polyline3D>();
			int count = corners.Count;
			if ( count < 2 )
				return polylines;
			if ( invisibleEdgeFlags_ == InvisibleEdgeFlags.None )
			{
				polylines.Add( new Polyline3D( count > 2, corners ) );
				return polylines;
			}
			Polyline3D current = null;
			for ( int i = 0; i < count; ++i )
			{
				if ( !IsEdgeVisible( i, count ) )
				{
					current = null;
					continue;
				}
				if ( current == null )
				{
					current = new Polyline3D();
					current.Add( corners[i] );
					polylines.Add( current );
				}
				current.Add( corners[( i + 1 ) % count] );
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

		/// <summary>
		/// Draws the face as a filled surface, its hidden edges flagged.
		/// </summary>
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			List<Point3D> corners = GetCorners();
			List<bool> edgeVisibilities = new List<bool>( corners.Count );
			for ( int i = 0; i < corners.Count; ++i )
				edgeVisibilities.Add( IsEdgeVisible( i, corners.Count ) );
			graphicsFactory.SetColor( context.GetPlotColor( this ) );
			DrawingHelpers.CreateFlaggedPoints( this, context, graphicsFactory, corners, edgeVisibilities );
		}

		/// <summary>
		/// Moves the corners with <paramref name="matrix"/>.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			List<Point3D> oldPoints = new List<Point3D>( points_ );
			for ( int i = 0; i < points_.Count; ++i )
				points_[i] = matrix.Transform( points_[i] );
			if ( undoGroup != null )
			{
				List<Point3D> newPoints = new List<Point3D>( points_ );
				undoGroup.UndoStack.Push( new Command( this,
					() => { points_.Clear(); points_.AddRange( newPoints ); },
					() => { points_.Clear(); points_.AddRange( oldPoints ); } ) );
			}
		}

		InvisibleEdgeFlags invisibleEdgeFlags_;
	}
}
