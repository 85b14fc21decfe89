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
	public class GDIGraphics3D : IWireframeGraphicsFactory2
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
						entity.DrawInternal( context, this );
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
				? new LineWeightScalers.ScaledLineWeightScaler(config_.DotsPerHundredthMm)
				: normal;
			using ( GdiRenderState state = new GdiRenderState( config_, graphics, null, null, transform, normal, scaled, 1f, 1f ) )
			{
				drawables_.Render( state );
			}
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
					? new PathGroup(geometryColor_, elements, true, geometryLineWeight_)
					: new StrokeGroup( geometryColor_, elements, false, geometryLineWeight_ ) );
			}
			geometry_.Clear();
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
