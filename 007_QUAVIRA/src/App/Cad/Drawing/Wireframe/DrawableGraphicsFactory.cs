/*
 * Collects what an entity draws into one DrawableList. BeginGeometry sets the colour, keeps the
 * draw context and starts a new list of fill contours. CreatePolyline and the two-argument
 * CreateShape then rely on that state, and EndGeometry turns the gathered contours into a single
 * polygon set. The calls that carry their own colour (CreatePath, CreatePathAsOne, CreateShape,
 * CreateLine) add drawables directly. Every call shares color_ and hasColor_, so a colour setter
 * goes into the list only when the colour differs from the last one.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Turns what an entity draws through the wireframe graphics factories into drawables: each
	/// colour change becomes a colour setter, polylines become polyline drawables (filled ones one
	/// polygon set), shapes become shape drawables. The coordinates are those of the draw context's
	/// output, so the drawables lie at depth offset 0.
	/// </summary>
	public class DrawableGraphicsFactory : IWireframeGraphicsFactory, IWireframeGraphicsFactory2
	{
		/// <summary>
		/// The drawable of what <paramref name="entity"/> draws in <paramref name="context"/>.
		/// </summary>
		public static IDrawable CreateDrawable( DxfEntity entity, DrawContext.Wireframe context )
		{
			DrawableGraphicsFactory factory = new DrawableGraphicsFactory();
			// The factory implements both interfaces, so the cast chooses the DrawInternal
			// overload that takes IWireframeGraphicsFactory2.
			entity.DrawInternal( context, (IWireframeGraphicsFactory2)factory );
			return factory.Drawables;
		}

		/// <summary>
		/// The drawables made so far.
		/// </summary>
		public DrawableList Drawables
		{
			get { return drawables_; }
		}

		public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
		{
			SetColor( color );
			context_ = drawContext;
			// Shell contributions are never filled, even when fill is asked for.
			fill_ = fill && !isShellContribution;
			contours_ = new List<IList<Point3D>>();
		}

		public void EndGeometry()
		{
			// Open or unfilled polylines were already added one by one, so a geometry with no fill
			// contours adds nothing here.
			if ( contours_ != null && contours_.Count > 0 )
				drawables_.Add( new PolygonSetDrawable( contours_, 0, true, FillMode.Winding ) );
			contours_ = null;
		}

		public void CreatePolyline( DxfEntity entity, Polyline4D polyline )
		{
			// Only closed polylines of three or more points can bound an area. A closed two-point
			// polyline is drawn as a polyline instead.
			if ( fill_ && polyline.Closed && polyline.Count > 2 )
				contours_.Add( ToPolyline3D( polyline ) );
			else
				AddPolyline( polyline );
		}

		public void CreateShape( DxfEntity entity, IShape4D shape )
		{
			AddShape( context_, shape );
		}

		public void CreatePath( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IList<Polyline4D> polylines, bool fill )
		{
			SetColor( color );
			foreach ( Polyline4D polyline in polylines )
			{
				// Each closed polyline becomes its own polygon here, not a contour of one set as
				// in CreatePathAsOne.
				if ( fill && polyline.Closed && polyline.Count > 2 )
					drawables_.Add( new PolygonDrawable( ToPolyline3D( polyline ) ) );
				else
					AddPolyline( polyline );
			}
		}

		public void CreatePathAsOne( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IList<Polyline4D> polylines, bool fill )
		{
			if ( !fill )
			{
				CreatePath( entity, drawContext, color, forText, polylines, false );
				return;
			}
			SetColor( color );
			// Every polyline, including open and short ones, becomes a contour of one set filled
			// by the winding rule.
			List<IList<Point3D>> contours = new List<IList<Point3D>>( polylines.Count );
			foreach ( Polyline4D polyline in polylines )
				contours.Add( ToPolyline3D( polyline ) );
			drawables_.Add( new PolygonSetDrawable( contours, 0, true, FillMode.Winding ) );
		}

		public void CreateShape( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IShape4D shape )
		{
			SetColor( color );
			AddShape( drawContext, shape );
		}

		public void CreateLine( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, Vector4D start, Vector4D end )
		{
			SetColor( color );
			drawables_.Add( new LineSegmentDrawable( (Point3D)start, (Point3D)end ) );
		}

		private void AddPolyline( Polyline4D polyline )
		{
			if ( polyline.Count > 0 )
				drawables_.Add( PolylineDrawable2.CreateDrawable( ToPolyline3D( polyline ) ) );
		}

		private void AddShape( DrawContext context, IShape4D shape )
		{
			if ( shape.IsEmpty )
				return;
			FlatShape4D flatShape = shape as FlatShape4D;
			// The context is the caller's, or for the two-argument CreateShape the one kept by
			// BeginGeometry.
			drawables_.Add( flatShape != null ? new FlatShapeDrawable( flatShape ) : PathShape.CreateFromShape4D(context, shape));
		}

		/// <summary>
		/// A colour setter is added only when the colour changes.
		/// </summary>
		private void SetColor( ArgbColor color )
		{
			if ( !hasColor_ || color != color_ )
			{
				// The alpha byte is dropped: 0x80FF0000 gives 0xFF0000. The test above compares
				// whole colours, so a change in alpha alone still adds a setter.
				drawables_.Add( new ColorSetter( Color.CreateFromRgb( color.Argb & 0xFFFFFF ) ) );
				color_ = color;
				hasColor_ = true;
			}
		}

		private static Polyline3D ToPolyline3D( Polyline4D polyline )
		{
			Polyline3D result = new Polyline3D( polyline.Count, polyline.Closed );
			foreach ( Vector4D point in polyline )
				result.Add( (Point3D)point );
			return result;
		}

		private readonly DrawableList drawables_ = new DrawableList();
		private DrawContext.Wireframe context_;
		private bool fill_;
		private List<IList<Point3D>> contours_;
		private ArgbColor color_;
		private bool hasColor_;
	}
}
