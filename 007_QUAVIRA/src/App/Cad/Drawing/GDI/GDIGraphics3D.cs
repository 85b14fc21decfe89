using System.Collections.Generic;
using System.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Draws a model onto a System.Drawing graphics: the entities draw themselves through the
	/// wireframe graphics factories into a list of GDI drawables (lines, strokes, paths, shapes),
	/// which is then rendered, bounded or transformed as a whole.
	/// </summary>
	public class GDIGraphics3D : IWireframeGraphicsFactory, IWireframeGraphicsFactory2
	{
		/// <summary>
		/// Creates a graphics drawing with <paramref name="config"/>.
		/// </summary>
		public GDIGraphics3D( GraphicsConfig config )
		{
			config_ = config;
			drawables_.Items = new LinkedList<ICadDrawable>();
		}

		/// <summary>
		/// The graphics configuration.
		/// </summary>
		public GraphicsConfig Config
		{
			get { return config_; }
		}

		/// <summary>
		/// Replaces the drawables by those of the visible model space entities of
		/// <paramref name="model"/>, with <paramref name="transform"/> applied.
		/// </summary>
		public void CreateDrawables( DxfModel model, Matrix4D transform )
		{
			drawables_.Clear();
			using ( DrawContext.Wireframe.ModelSpace context = new DrawContext.Wireframe.ModelSpace( model, config_, transform ) )
			{
				foreach ( DxfEntity entity in model.Entities )
				{
					if ( context.IsVisible( entity ) )
						entity.DrawInternal( context, (IWireframeGraphicsFactory2)this );
				}
			}
		}

		/// <summary>
		/// Adds the drawables, transformed by <paramref name="transform"/>, to
		/// <paramref name="bounds"/>.
		/// </summary>
		public void UpdateBounds( Bounds3D bounds, Matrix4D transform )
		{
			drawables_.UpdateBounds( bounds, transform );
		}

		/// <summary>
		/// Draws onto <paramref name="graphics"/>, with <paramref name="transform"/> from the
		/// drawables' coordinates to the pixels of the graphics.
		/// </summary>
		public void Draw( Graphics graphics, Matrix4D transform )
		{
			ILineWeightScaler normal = new LineWeightScalers.FixedLineWeightScaler( 1.0 );
			ILineWeightScaler scaled = config_.DisplayLineWeight
				? (ILineWeightScaler)new LineWeightScalers.ScaledLineWeightScaler( config_.DotsPerHundredthMm )
				: normal;
			using ( GdiRenderState state = new GdiRenderState( config_, graphics, null, null, transform, normal, scaled, 1f, 1f ) )
			{
				drawables_.Render( state );
			}
		}

		public void CreatePath( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IList<Polyline4D> polylines, bool fill )
		{
			Add( new StrokeGroup( color, ToElements( polylines ), fill, drawContext.GetLineWeight( entity ) ) );
		}

		public void CreatePathAsOne( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IList<Polyline4D> polylines, bool fill )
		{
			Add( new PathGroup( color, ToElements( polylines ), fill, drawContext.GetLineWeight( entity ) ) );
		}

		public void CreateShape( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IShape4D shape )
		{
			Add( new ShapeItem( color, shape, drawContext.GetLineWeight( entity ) ) );
		}

		public void CreateLine( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, Vector4D start, Vector4D end )
		{
			Add( new LineSegment( start, end, color, drawContext.GetLineWeight( entity ) ) );
		}

		public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
		{
			geometryColor_ = color;
			geometryFill_ = fill;
			geometryLineWeight_ = drawContext.GetLineWeight( entity );
			geometry_ = new List<IGeometryElement>();
		}

		public void CreatePolyline( DxfEntity entity, Polyline4D polyline )
		{
			geometry_.Add( new PolylineDrawable( polyline ) );
		}

		public void CreateShape( DxfEntity entity, IShape4D shape )
		{
			Add( new ShapeItem( geometryColor_, shape, geometryLineWeight_ ) );
		}

		/// <summary>
		/// A filled geometry becomes one path, so that inner contours make holes.
		/// </summary>
		public void EndGeometry()
		{
			if ( geometry_.Count > 0 )
			{
				IGeometryElement[] elements = geometry_.ToArray();
				Add( geometryFill_
					? (ICadDrawable)new PathGroup( geometryColor_, elements, true, geometryLineWeight_ )
					: new StrokeGroup( geometryColor_, elements, false, geometryLineWeight_ ) );
			}
			geometry_.Clear();
		}

		private static IGeometryElement[] ToElements( IList<Polyline4D> polylines )
		{
			IGeometryElement[] elements = new IGeometryElement[polylines.Count];
			for ( int i = 0; i < elements.Length; i++ )
				elements[i] = new PolylineDrawable( polylines[i] );
			return elements;
		}

		private void Add( ICadDrawable drawable )
		{
			drawables_.Items.AddLast( drawable );
		}

		private readonly GraphicsConfig config_;
		private readonly DrawingList drawables_ = new DrawingList();
		private List<IGeometryElement> geometry_ = new List<IGeometryElement>();
		private ArgbColor geometryColor_;
		private bool geometryFill_;
		private short geometryLineWeight_;
	}
}
