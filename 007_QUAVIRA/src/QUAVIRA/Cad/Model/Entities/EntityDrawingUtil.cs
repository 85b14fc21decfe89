using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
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
	}
}
