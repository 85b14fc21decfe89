using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Draws the outlines of an entity, given in world coordinates, through the three kinds of
	/// graphics factory, and flattens the arcs of the simple entities.
	/// </summary>
	internal static class EntityDrawingUtil
	{
		/// <summary>
		/// Transforms <paramref name="polylines"/> to the output of <paramref name="context"/>,
		/// clipping what lies outside.
		/// </summary>
		internal static IList<Polyline4D> Transform( DrawContext.Wireframe context, IList<Polyline3D> polylines, bool fill )
		{
			IClippingTransformer transformer = context.GetTransformer();
			List<Polyline4D> result = new List<Polyline4D>();
			foreach ( Polyline3D polyline in polylines )
				result.AddRange( transformer.Transform( polyline, fill ) );
			return result;
		}

		/// <summary>
		/// Draws <paramref name="polylines"/> (world coordinates) as one path.
		/// </summary>
		internal static void Draw( DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory, IList<Polyline3D> polylines, bool fill )
		{
			IList<Polyline4D> transformed = Transform( context, polylines, fill );
			if ( transformed.Count > 0 )
				graphicsFactory.CreatePath( entity, context, context.GetPlotColor( entity ), false, transformed, fill );
		}

		/// <summary>
		/// Draws <paramref name="polylines"/> (world coordinates) as geometry of the factory.
		/// </summary>
		internal static void Draw( DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory, IList<Polyline3D> polylines, bool fill )
		{
			IList<Polyline4D> transformed = Transform( context, polylines, fill );
			if ( transformed.Count > 0 )
				DrawingHelpers.WritePolylines( entity, context, graphicsFactory, context.GetPlotColor( entity ), false, fill, !fill, transformed );
		}

		/// <summary>
		/// Draws <paramref name="polylines"/> (world coordinates) as surface outlines.
		/// </summary>
		internal static void Draw( DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory, IList<Polyline3D> polylines )
		{
			graphicsFactory.SetColor( context.GetPlotColor( entity ) );
			DrawingHelpers.CreatePolylines3D( entity, context, graphicsFactory, polylines );
		}

		/// <summary>
		/// Number of straight segments that stand for an arc of <paramref name="sweep"/> radians:
		/// the configured count for a full circle, in proportion, and never below the configured
		/// minimum.
		/// </summary>
		internal static int GetArcSegmentCount( GraphicsConfig config, double sweep )
		{
			int full = config == null ? 64 : config.NoOfArcLineSegments;
			int minimum = config == null ? 4 : config.NoOfArcLineSegmentsMinimum;
			int count = (int)System.Math.Ceiling( full * System.Math.Abs( sweep ) / ( 2 * System.Math.PI ) );
			return System.Math.Max( count, System.Math.Max( minimum, 1 ) );
		}

		/// <summary>
		/// Adds the points of an arc in the XY plane of <paramref name="toWcs"/> to
		/// <paramref name="polyline"/>, from <paramref name="startAngle"/> over
		/// <paramref name="sweep"/> radians (counter-clockwise when positive). The start point is
		/// added only when <paramref name="includeStart"/> is set.
		/// </summary>
		internal static void AddArc( Polyline3D polyline, Matrix4D toWcs, Point2D center, double radius,
			double startAngle, double sweep, int segmentCount, bool includeStart )
		{
			for ( int i = includeStart ? 0 : 1; i <= segmentCount; ++i )
			{
				double angle = startAngle + sweep * i / segmentCount;
				polyline.Add( toWcs.Transform( new Point3D( center.X + radius * System.Math.Cos( angle ), center.Y + radius * System.Math.Sin( angle ), 0 ) ) );
			}
		}

		/// <summary>
		/// The outline of 2D vertices with widths ignored: straight segments, and arcs where a
		/// vertex has a bulge. Points are in the polyline's coordinate system.
		/// </summary>
		internal static Polyline2D GetPolyline2D( GraphicsConfig config, IVertex2DCollection vertices, bool closed )
		{
			Polyline2D result = new Polyline2D( closed );
			int count = vertices.Count;
			int segments = closed ? count : count - 1;
			if ( count > 0 )
				result.Add( vertices.GetIVertex2D( 0 ).Position );
			for ( int i = 0; i < segments; ++i )
			{
				IVertex2D start = vertices.GetIVertex2D( i );
				Point2D end = vertices.GetIVertex2D( ( i + 1 ) % count ).Position;
				if ( !DxfVertex2D.IsBulgeApproximatelyZero( start.Bulge ) && start.Position != end )
				{
					Point2D center = DxfVertex2D.GetArcCenterFromEndPointsAndBulge( start.Position, end, start.Bulge );
					double sweep = 4 * System.Math.Atan( start.Bulge );
					double radius = ( start.Position - center ).GetLength();
					double startAngle = System.Math.Atan2( start.Position.Y - center.Y, start.Position.X - center.X );
					int n = GetArcSegmentCount( config, sweep );
					for ( int k = 1; k < n; ++k )
					{
						double angle = startAngle + sweep * k / n;
						result.Add( new Point2D( center.X + radius * System.Math.Cos( angle ), center.Y + radius * System.Math.Sin( angle ) ) );
					}
				}
				// The closing segment ends on the first point, which the closed flag joins.
				if ( !( closed && i == segments - 1 ) )
					result.Add( end );
			}
			return result;
		}

		/// <summary>
		/// <paramref name="polyline"/> carried from its coordinate system to world coordinates.
		/// </summary>
		internal static Polyline3D ToWcs( Polyline2D polyline, Matrix4D toWcs )
		{
			Polyline3D result = new Polyline3D( polyline.Count, polyline.Closed );
			foreach ( Point2D point in polyline )
				result.Add( toWcs.Transform( (Point3D)point ) );
			return result;
		}

		/// <summary>
		/// The entity's own colour, as the path drawers and the text layout take it; by layer and
		/// by block are resolved by the draw context.
		/// </summary>
		internal static Color GetColor( DxfEntity entity )
		{
			return Color.CreateFrom( entity.Color );
		}

		/// <summary>
		/// A path drawer writing to <paramref name="graphicsFactory"/>.
		/// </summary>
		internal static IPathDrawer GetPathDrawer( DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			return new PlainWireframePathDrawer( entity, context, false, graphicsFactory );
		}

		/// <inheritdoc cref="GetPathDrawer(DxfEntity, DrawContext.Wireframe, IWireframeGraphicsFactory)" />
		internal static IPathDrawer GetPathDrawer( DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			return new WireframeGraphicsPathDrawer( entity, context, false, graphicsFactory );
		}

		/// <inheritdoc cref="GetPathDrawer(DxfEntity, DrawContext.Wireframe, IWireframeGraphicsFactory)" />
		internal static IPathDrawer GetPathDrawer( DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory, bool filled )
		{
			return new FactoryPathDrawer( entity, context, filled, graphicsFactory );
		}

		/// <summary>
		/// Draws laid out text through <paramref name="drawer"/>, extruded by
		/// <paramref name="thickness"/>.
		/// </summary>
		internal static void DrawChunks( IList<TextChunk> chunks, IPathDrawer drawer, double thickness )
		{
			foreach ( TextChunk chunk in chunks )
				chunk.Draw( drawer, Matrix4D.Identity, thickness );
		}

		/// <summary>
		/// Draws <paramref name="polylines"/> (world coordinates) as filled surfaces where they are
		/// closed, and as outlines where they are not.
		/// </summary>
		internal static void DrawFilled( DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory, IList<Polyline3D> polylines )
		{
			graphicsFactory.SetColor( context.GetPlotColor( entity ) );
			foreach ( Polyline3D polyline in polylines )
				DrawingHelpers.CreatePolyline3D( entity, context, graphicsFactory, polyline, polyline.Closed && polyline.Count > 2 );
		}

		/// <summary>
		/// A rotation about the Z axis by <paramref name="angle"/> radians.
		/// </summary>
		internal static Matrix4D RotateZ( double angle )
		{
			double cos = System.Math.Cos( angle ), sin = System.Math.Sin( angle );
			return new Matrix4D(
				cos, -sin, 0, 0,
				sin, cos, 0, 0,
				0, 0, 1, 0,
				0, 0, 0, 1 );
		}

		/// <summary>
		/// <paramref name="polylines"/> with, for a non-zero <paramref name="thickness"/>, their
		/// copies moved by <paramref name="thickness"/> along <paramref name="zAxis"/> and the lines
		/// joining each point to its copy.
		/// </summary>
		internal static IList<Polyline3D> Extrude( IList<Polyline3D> polylines, double thickness, Vector3D zAxis )
		{
			if ( thickness == 0 )
				return polylines;
			Vector3D extrusion = thickness * zAxis;
			List<Polyline3D> result = new List<Polyline3D>( polylines );
			foreach ( Polyline3D polyline in polylines )
			{
				Polyline3D top = new Polyline3D( polyline.Count, polyline.Closed );
				foreach ( Point3D point in polyline )
				{
					top.Add( point + extrusion );
					result.Add( new Polyline3D( point, point + extrusion ) );
				}
				result.Add( top );
			}
			return result;
		}

		/// <summary>
		/// The outline of a polyline with widths, filled unless the drawing's fill mode is off,
		/// carried to world coordinates by <paramref name="transform"/>.
		/// </summary>
		internal static FlatShape4D GetWideShape( DrawContext context, IVertex2DCollection vertices, bool closed,
			double startWidth, double endWidth, Matrix4D transform )
		{
			Path4D path = new WidePolylineBuilder.WidePolylinePathWriter().CreatePath( vertices, closed, startWidth, endWidth );
			double epsilon = context?.Config == null ? -1e-3 : context.Config.ShapeFlattenEpsilon;
			if ( epsilon <= 0 )
				epsilon = path.GetAbsoluteEpsilon( epsilon == 0 ? 1e-3 : -epsilon );
			GeneralShape2D shape = new GeneralShape2D();
			bool startSubpath = false;
			path.Render( epsilon, false, () => startSubpath = true, () => shape.Close(), () => { }, point =>
			{
				Point2D p = new Point2D( point.X / point.W, point.Y / point.W );
				if ( startSubpath )
					shape.MoveTo( p );
				else
					shape.LineTo( p );
				startSubpath = false;
			}, 0 );
			bool filled = context?.Model == null || context.Model.Header.FillMode;
			return new FlatShape4D( shape, transform, filled );
		}

		/// <summary>
		/// What a 2D polyline draws, in its own coordinate system: without widths its outline
		/// (bulges flattened), with widths the filled outline shape (world coordinates).
		/// </summary>
		internal static void GetSegmentPolylines( DrawContext context, IVertex2DCollection vertices, bool closed,
			double startWidth, double endWidth, bool wide, Matrix4D transform,
			out IList<IList<Polyline2D>> bodies, out IList<IList<Polyline2D>> dividingSegments,
			out IList<FlatShape4D> flatShapes, out bool hasHoles )
		{
			bodies = new List<IList<Polyline2D>>();
			dividingSegments = null;
			hasHoles = false;
			if ( wide )
			{
				flatShapes = new FlatShape4D[] { GetWideShape( context, vertices, closed, startWidth, endWidth, transform ) };
				return;
			}
			flatShapes = null;
			if ( vertices.Count > 0 )
				bodies.Add( new Polyline2D[] { GetPolyline2D( context?.Config, vertices, closed ) } );
		}

		/// <summary>
		/// What a 2D polyline draws as surfaces: without widths its outline with the normals its
		/// extrusion needs, with widths the filled outline shape. Each body has an entry (none)
		/// in <paramref name="extraBodies"/>.
		/// </summary>
		internal static void GetSegmentPolylines( DrawContext context, IVertex2DCollection vertices, bool closed,
			double startWidth, double endWidth, bool wide, Matrix4D transform,
			out IList<IList<Polyline2D2N>> bodies, out IList<IList<Polyline2D2N>> extraBodies,
			out IList<FlatShape4D> flatShapes, out bool hasHoles )
		{
			bodies = new List<IList<Polyline2D2N>>();
			extraBodies = new List<IList<Polyline2D2N>>();
			hasHoles = false;
			flatShapes = null;
			if ( wide )
			{
				bodies.Add( new Polyline2D2N[0] );
				flatShapes = new FlatShape4D[] { GetWideShape( context, vertices, closed, startWidth, endWidth, transform ) };
			}
			else if ( vertices.Count > 0 )
				bodies.Add( new Polyline2D2N[] { WidePolylineBuilder.NormalPolylineBuilder.CreatePolyline( vertices, context?.Config, closed ) } );
			else
				return;
			extraBodies.Add( null );
		}

		/// <summary>
		/// The outline of a closed 2D polyline in world XY coordinates, for clipping; null when
		/// the polyline is open.
		/// </summary>
		internal static IList<Polygon2D> GetClipBoundary( GraphicsConfig config, IVertex2DCollection vertices, bool closed, Matrix4D transform )
		{
			if ( !closed || vertices.Count < 3 )
				return null;
			Polygon2D polygon = new Polygon2D();
			foreach ( Point2D point in GetPolyline2D( config, vertices, true ) )
				polygon.Add( transform.TransformTo2D( point ) );
			return new Polygon2D[] { polygon };
		}
	}
}
