using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Keeps what a model draws through the wireframe graphics factory, one drawable a geometry,
	/// so that it can be drawn again to another factory (at another zoom, say) without drawing
	/// the model again.
	/// </summary>
	public class WireframeGraphics2Cache : IWireframeGraphicsFactory2
	{
		/// <summary>
		/// Creates an empty cache. With <paramref name="flattenShapes"/> shapes are kept as their
		/// flattened polylines (for factories that take polylines only); with
		/// <paramref name="outlineFills"/> filled geometries are kept as outlines.
		/// </summary>
		public WireframeGraphics2Cache( bool flattenShapes, bool outlineFills )
		{
			flattenShapes_ = flattenShapes;
			outlineFills_ = outlineFills;
		}

		/// <summary>
		/// The graphics configuration the model is drawn with.
		/// </summary>
		public GraphicsConfig Config
		{
			get { return config_; }
			set { config_ = value; }
		}

		/// <summary>
		/// The drawables, in the order they were drawn.
		/// </summary>
		public IList<IWireframeDrawable2> Drawables
		{
			get { return drawables_; }
		}

		/// <summary>
		/// Replaces the drawables by those of the visible model space entities of
		/// <paramref name="model"/>, with <paramref name="transform"/> applied.
		/// </summary>
		public void CreateDrawables( DxfModel model, Matrix4D transform )
		{
			drawables_.Clear();
			using ( DrawContext.Wireframe.ModelSpace context = new DrawContext.Wireframe.ModelSpace( model, config_, transform ) )
				Draw( context, model.Entities );
		}

		/// <summary>
		/// Replaces the drawables by those of <paramref name="layout"/>: for a paper space layout
		/// its entities in paper coordinates and model space through each viewport that shows it
		/// (first when the layout draws its viewports first), else model space.
		/// </summary>
		public void CreateDrawables( DxfModel model, DxfLayout layout )
		{
			if ( layout == null || !layout.PaperSpace )
			{
				CreateDrawables( model, Matrix4D.Identity );
				return;
			}
			drawables_.Clear();
			bool viewportsFirst = ( layout.PlotLayoutFlags & PlotLayoutFlags.DrawViewportsFirst ) != 0;
			if ( viewportsFirst )
				DrawViewports( model, layout );
			using ( DrawContext.Wireframe.PaperToPaperSpace context = new DrawContext.Wireframe.PaperToPaperSpace( model, layout, config_, Matrix4D.Identity ) )
				Draw( context, layout.Entities );
			if ( !viewportsFirst )
				DrawViewports( model, layout );
		}

		private void DrawViewports( DxfModel model, DxfLayout layout )
		{
			foreach ( DxfViewport viewport in layout.Viewports )
			{
				if ( !viewport.ModelSpaceVisible )
					continue;
				using ( DrawContext.Wireframe.ModelToPaperSpace context = new DrawContext.Wireframe.ModelToPaperSpace( model, layout, config_, viewport, Matrix4D.Identity ) )
					Draw( context, model.Entities );
			}
		}

		private void Draw( DrawContext.Wireframe context, IEnumerable<DxfEntity> entities )
		{
			if ( entities == null )
				return;
			foreach ( DxfEntity entity in entities )
			{
				if ( context.IsVisible( entity ) )
					entity.DrawInternal( context, this);
			}
		}

		public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
		{
			current_ = new Geometry( entity, drawContext, color, forText, fill && !outlineFills_, isShellContribution );
		}

		/// <summary>
		/// The polyline is copied: a drawing entity may reuse it for its next one.
		/// </summary>
		public void CreatePolyline( DxfEntity entity, Polyline4D polyline )
		{
			current_.Parts.Add( new Part( entity, new Polyline4D( polyline ), null ) );
		}

		public void CreateShape( DxfEntity entity, IShape4D shape )
		{
			if ( !flattenShapes_ )
			{
				current_.Parts.Add( new Part( entity, null, shape ) );
				return;
			}
			foreach ( Polyline4D polyline in shape.ToPolylines4D( config_.ShapeFlattenEpsilon ) )
				current_.Parts.Add( new Part( entity, polyline, null ) );
		}

		public void EndGeometry()
		{
			drawables_.Add( current_ );
			current_ = null;
		}

		/// <summary>
		/// A polyline or a shape of a geometry, with the entity that drew it.
		/// </summary>
		private struct Part
		{
			public Part( DxfEntity entity, Polyline4D polyline, IShape4D shape )
			{
				Entity = entity;
				Polyline = polyline;
				Shape = shape;
			}

			public readonly DxfEntity Entity;
			public readonly Polyline4D Polyline;
			public readonly IShape4D Shape;
		}

		/// <summary>
		/// The calls from one BeginGeometry to its EndGeometry.
		/// </summary>
		private sealed class Geometry : IWireframeDrawable2
		{
			public Geometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
			{
				entity_ = entity;
				drawContext_ = drawContext;
				color_ = color;
				forText_ = forText;
				fill_ = fill;
				isShellContribution_ = isShellContribution;
			}

			public readonly List<Part> Parts = new List<Part>();

			public void Draw( IWireframeGraphicsFactory2 graphicsFactory )
			{
				graphicsFactory.BeginGeometry( entity_, drawContext_, color_, forText_, fill_, isShellContribution_ );
				foreach ( Part part in Parts )
				{
					if ( part.Polyline != null )
						graphicsFactory.CreatePolyline( part.Entity, part.Polyline );
					else
						graphicsFactory.CreateShape( part.Entity, part.Shape );
				}
				graphicsFactory.EndGeometry();
			}

			private readonly DxfEntity entity_;
			private readonly DrawContext.Wireframe drawContext_;
			private readonly ArgbColor color_;
			private readonly bool forText_;
			private readonly bool fill_;
			private readonly bool isShellContribution_;
		}

		private readonly bool flattenShapes_;
		private readonly bool outlineFills_;
		private readonly List<IWireframeDrawable2> drawables_ = new List<IWireframeDrawable2>();
		private GraphicsConfig config_ = GraphicsConfig.WhiteBackground;
		private Geometry current_;
	}
}
