/*
 * Draws 3D polylines and their spline-fit variant by turning the vertices into a single
 * world-coordinate Polyline3D and handing it to the shared entity drawing helper, for both
 * wireframe and surface output. The constructors take world-coordinate points and wrap each one in
 * a DxfVertex3D. A transformation moves every vertex with the matrix and passes the undo group on
 * to each vertex. The spline variant draws its approximation points when there are any, else its
 * control points, and transforms both sets.
 */
using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfPolyline3D
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfPolyline3D()
		{
		}

		/// <summary>
		/// Constructor taking the vertex positions (world coordinates).
		/// </summary>
		public DxfPolyline3D( IEnumerable<Point3D> points )
		{
			// Each point becomes its own vertex in input order; an empty sequence leaves the
			// polyline with no vertices.
			foreach ( Point3D point in points )
				vertices_.Add( new DxfVertex3D( point ) );
		}

		/// <summary>
		/// Constructor taking the vertex positions (world coordinates).
		/// </summary>
		public DxfPolyline3D( params Point3D[] points )
			: this( (IEnumerable<Point3D>)points )
		{
		}

		/// <summary>
		/// Always yields exactly one polyline, and Closed is passed on to GetPolyline to decide
		/// whether the last vertex joins the first.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines()
		{
			return new Polyline3D[] { GetPolyline( vertices_, Closed ) };
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			// Both wireframe overloads pass a trailing false, while the surface overload calls
			// Draw without that argument.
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
		/// Moves the vertices with <paramref name="matrix"/>.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			// Unlike the 2D polylines, there is no plane transform to derive first: the vertices
			// are held in world coordinates, so each is moved with the matrix as given.
			foreach ( DxfVertex3D vertex in vertices_ )
				vertex.TransformMe( config, matrix, undoGroup );
		}
	}

	public partial class DxfPolyline3DSpline
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfPolyline3DSpline()
		{
		}

		/// <summary>
		/// The points that approximate the spline, else its frame.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines()
		{
			// With three approximation points and four control points, the three approximation
			// points are drawn; with none, the four control points are drawn.
			return new Polyline3D[] { GetPolyline( approximationPoints_.Count > 0 ? approximationPoints_ : controlPoints_, Closed ) };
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
		/// Moves the vertices with <paramref name="matrix"/>.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			// Both sets are moved, so whichever set is drawn later matches the transformation.
			foreach ( DxfVertex3D vertex in approximationPoints_ )
				vertex.TransformMe( config, matrix, undoGroup );
			foreach ( DxfVertex3D vertex in controlPoints_ )
				vertex.TransformMe( config, matrix, undoGroup );
		}
	}
}
