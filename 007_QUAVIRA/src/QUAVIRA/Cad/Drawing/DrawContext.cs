using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The state a model is drawn with: the model, the layout, the graphics configuration, the
	/// block reference being drawn (for colours and line types by block) and the transform from the
	/// drawn entities to the output. Wireframe and Surface are the two kinds of output.
	/// </summary>
	public abstract class DrawContext : IDisposable
	{
		/// <summary>
		/// Creates a context drawing <paramref name="model"/> in <paramref name="layout"/>.
		/// </summary>
		protected DrawContext( DxfModel model, DxfLayout layout, GraphicsConfig config )
			: this( model, layout, config, Matrix4D.Identity )
		{
		}

		/// <summary>
		/// Creates a context drawing <paramref name="model"/> in <paramref name="layout"/> with
		/// <paramref name="transform"/> from the model to the output.
		/// </summary>
		protected DrawContext( DxfModel model, DxfLayout layout, GraphicsConfig config, Matrix4D transform )
		{
			if ( config == null )
				throw new ArgumentNullException( "config" );
			model_ = model;
			layout_ = layout;
			config_ = config;
			transform_ = transform;
		}

		/// <summary>
		/// The model that is drawn.
		/// </summary>
		public DxfModel Model
		{
			get { return model_; }
		}

		/// <summary>
		/// The layout that is drawn (null for plain model space drawing).
		/// </summary>
		public DxfLayout Layout
		{
			get { return layout_; }
		}

		/// <summary>
		/// The graphics configuration.
		/// </summary>
		public GraphicsConfig Config
		{
			get { return config_; }
		}

		/// <summary>
		/// The viewport through which the entities are drawn, or null.
		/// </summary>
		internal virtual DxfViewport Viewport
		{
			get { return null; }
		}

		/// <summary>
		/// The transform from the coordinates of the entities being drawn to the output.
		/// </summary>
		public Matrix4D Transform
		{
			get { return transform_; }
		}

		/// <summary>
		/// The context this one was derived from for a block reference, or this context itself at
		/// the top level.
		/// </summary>
		public DrawContext RootContext
		{
			get { return parent_ == null ? this : parent_.RootContext; }
		}

		/// <summary>
		/// The context this one was derived from for a block reference, or null at the top level;
		/// an entity inside a block takes its by-block properties from the block reference there.
		/// </summary>
		internal DrawContext ParentContext
		{
			get { return parent_; }
		}

		/// <summary>
		/// The block reference whose block is being drawn, or null at the top level.
		/// </summary>
		public DxfInsert BlockContext
		{
			get { return blockContext_; }
		}

		/// <summary>
		/// The outermost block reference being drawn, or null at the top level.
		/// </summary>
		public DxfInsert RootBlockContext
		{
			get { return parent_ == null ? blockContext_ : ( parent_.RootBlockContext ?? blockContext_ ); }
		}

		/// <summary>
		/// True while the entities being drawn are parts of a text (pens for text may differ).
		/// </summary>
		public bool InTextContext
		{
			get { return inTextContext_; }
			set { inTextContext_ = value; }
		}

		/// <summary>
		/// Returns a context like this one that draws the block of <paramref name="insert"/>, with
		/// <paramref name="blockTransform"/> (from block to insert coordinates) applied first.
		/// </summary>
		public DrawContext CreateBlockContext( DxfInsert insert, Matrix4D blockTransform )
		{
			DrawContext child = (DrawContext)MemberwiseClone();
			child.parent_ = this;
			child.blockContext_ = insert;
			child.transform_ = transform_ * blockTransform;
			child.ResetCachedState();
			return child;
		}

		/// <summary>
		/// Whether <paramref name="entity"/> is drawn in this context.
		/// </summary>
		public virtual bool IsVisible( DxfEntity entity )
		{
			return entity.IsVisible( this, entity.Layer );
		}

		/// <summary>
		/// The colour <paramref name="entity"/> is drawn with: the colour of its plot style (by
		/// the configuration's plot style provider, which may correct a colour equal to the
		/// background), with the entity's transparency.
		/// </summary>
		public ArgbColor GetPlotColor( DxfEntity entity )
		{
			return GetPlotColor( entity, entity, true );
		}

		/// <summary>
		/// The colour a part of <paramref name="entity"/> drawn in <paramref name="color"/> gets
		/// (a text or hatch path, a colour setter's colour): by layer the colour of the entity's
		/// layer, by block the block reference's, then through the plot style as
		/// <see cref="GetPlotColor(DxfEntity)"/>, with the entity's transparency.
		/// <paramref name="entityColor"/> tells whether the colour is the entity's own (colour
		/// setters) or one its paths carry (text and hatch paths, false); both go through the
		/// configuration's plot style provider, so that a colour equal to the background is
		/// corrected for either.
		/// </summary>
		public ArgbColor GetPlotColor( DxfEntity entity, Color color, bool entityColor )
		{
			return GetPlotColor( entity, new FixedColorPropertyOwner( entity, ResolveColor( entity, color ) ), true );
		}

		private EntityColor ResolveColor( DxfEntity entity, Color color )
		{
			switch ( color.ColorType )
			{
				case ColorType.ByLayer:
					DxfLayer layer = entity?.GetLayer( this );
					return layer == null ? EntityColor.CreateFromColorIndex( 7 ) : EntityColor.CreateFrom( layer.Color );
				case ColorType.ByBlock:
					return blockContext_ == null ? EntityColor.CreateFromColorIndex( 7 ) : blockContext_.GetEntityColor( parent_ );
				default:
					return EntityColor.CreateFrom( color );
			}
		}

		private ArgbColor GetPlotColor( DxfEntity entity, IPlotPropertyOwner owner, bool usePlotStyleProvider )
		{
			ArgbColor argbColor = GetPlotStyle( owner, usePlotStyleProvider ).Color.ToArgbColor( config_.IndexedColors );
			byte alpha = entity == null ? (byte)255 : entity.GetAlpha( this );
			return new ArgbColor( alpha, argbColor.R, argbColor.G, argbColor.B );
		}

		/// <summary>
		/// The line weight <paramref name="entity"/> is drawn with, after its plot style; the
		/// standard weight (and one left by layer or block) is 0, the default pen.
		/// </summary>
		public short GetLineWeight( DxfEntity entity )
		{
			short lineWeight = GetPlotStyle( entity, true ).LineWeight;
			return lineWeight < 0 ? (short)0 : lineWeight;
		}

		/// <summary>
		/// The line type <paramref name="lineType"/> stands for in this context: by layer the line
		/// type of the layer of <paramref name="entity"/>, by block the block reference's; any other
		/// is itself.
		/// </summary>
		public DxfLineType GetLineType( DxfEntity entity, DxfLineType lineType )
		{
			if ( lineType == null )
				return null;
			if ( string.Equals( lineType.Name, "ByLayer", StringComparison.OrdinalIgnoreCase ) )
				return entity?.GetLayer( this )?.LineType ?? lineType;
			if ( string.Equals( lineType.Name, "ByBlock", StringComparison.OrdinalIgnoreCase ) )
				return blockContext_ != null ? blockContext_.GetLineType( parent_ ) : lineType;
			return lineType;
		}

		private IPlotStyle GetPlotStyle( IPlotPropertyOwner owner, bool usePlotStyleProvider )
		{
			PlotStyleProvider provider = config_.PlotStyleProvider;
			return usePlotStyleProvider && provider != null ? provider( owner, this ) : new DefaultPlotStyle( owner, this );
		}

		/// <summary>
		/// Saves the settings an entity may change while it is drawn (the current visual style
		/// state), so that <see cref="RestoreEntitySettings"/> can put them back.
		/// </summary>
		public SavedEntityState SaveEntitySettings()
		{
			return new SavedEntityState( transform_, inTextContext_ );
		}

		/// <summary>
		/// Restores the settings saved in <paramref name="state"/>.
		/// </summary>
		public void RestoreEntitySettings( SavedEntityState state )
		{
			transform_ = state.Transform;
			inTextContext_ = state.InTextContext;
			ResetCachedState();
		}

		/// <summary>
		/// Drops what was derived from the transform.
		/// </summary>
		internal virtual void ResetCachedState()
		{
		}

		/// <summary>
		/// Nothing to free at this level.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// The settings saved by <see cref="SaveEntitySettings"/>.
		/// </summary>
		public class SavedEntityState
		{
			internal SavedEntityState( Matrix4D transform, bool inTextContext )
			{
				Transform = transform;
				InTextContext = inTextContext;
			}

			internal Matrix4D Transform { get; }

			internal bool InTextContext { get; }
		}

		/// <summary>
		/// A context drawing lines and shapes (to a bitmap, to drawables, to PDF...).
		/// </summary>
		public abstract class Wireframe : DrawContext
		{
			protected Wireframe( DxfModel model, DxfLayout layout, GraphicsConfig config, Matrix4D transform )
				: base( model, layout, config, transform )
			{
			}

			/// <summary>
			/// A transformer from the coordinates of the entities being drawn to the output,
			/// clipping what lies outside the drawn area. Callers that change it clone it first.
			/// </summary>
			public IClippingTransformer GetTransformer()
			{
				if ( transformer_ == null )
					transformer_ = CreateTransformer();
				return transformer_;
			}

			/// <summary>
			/// Creates the transformer for the current transform.
			/// </summary>
			protected abstract IClippingTransformer CreateTransformer();

			internal override void ResetCachedState()
			{
				transformer_ = null;
			}

			private IClippingTransformer transformer_;

			/// <summary>
			/// Draws model space in model coordinates.
			/// </summary>
			public class ModelSpace : Wireframe
			{
				public ModelSpace( DxfModel model, GraphicsConfig config, Matrix4D transform )
					: base( model, model.ModelLayout, config, transform )
				{
				}

				protected override IClippingTransformer CreateTransformer()
				{
					return new ModelSpaceClippingTransformer( Transform, new UnboundedClipShape(), Config.ShapeFlattenEpsilon, Config.ClippingCoplanarityTolerance );
				}
			}

			/// <summary>
			/// Draws the entities of a paper space layout in paper coordinates.
			/// </summary>
			public class PaperToPaperSpace : Wireframe
			{
				public PaperToPaperSpace( DxfModel model, DxfLayout layout, GraphicsConfig config, Matrix4D transform )
					: base( model, layout, config, transform )
				{
				}

				protected override IClippingTransformer CreateTransformer()
				{
					return new ModelSpaceClippingTransformer( Transform, new UnboundedClipShape(), Config.ShapeFlattenEpsilon, Config.ClippingCoplanarityTolerance );
				}
			}

			/// <summary>
			/// Draws model space through a viewport of a paper space layout.
			/// </summary>
			public class ModelToPaperSpace : Wireframe
			{
				public ModelToPaperSpace( DxfModel model, DxfLayout layout, GraphicsConfig config, DxfViewport viewport, Matrix4D transform )
					: base( model, layout, config, transform )
				{
					viewport_ = viewport;
				}

				/// <summary>
				/// The viewport model space is drawn through.
				/// </summary>
				internal override DxfViewport Viewport
				{
					get { return viewport_; }
				}

				protected override IClippingTransformer CreateTransformer()
				{
					Matrix4D m = Transform;
					Matrix3D normal = new Matrix3D( m.M00, m.M01, m.M02, m.M10, m.M11, m.M12, m.M20, m.M21, m.M22 );
					return new ViewportClipTransformer( viewport_, Matrix4D.Identity, normal, Config.ShapeFlattenEpsilon, Config.AngularTolerance );
				}

				private readonly DxfViewport viewport_;
			}
		}

		/// <summary>
		/// A context drawing surfaces (triangles, quads) for 3D output.
		/// </summary>
		public abstract class Surface : DrawContext
		{
			protected Surface( DxfModel model, DxfLayout layout, GraphicsConfig config, Matrix4D transform )
				: base( model, layout, config, transform )
			{
			}

			/// <summary>
			/// The transform from the coordinates of the entities being drawn to the output, with
			/// its line type scaler.
			/// </summary>
			internal DrawingEntity GetSurfaceTransformer()
			{
				return new EntityTransform( Transform );
			}

			/// <summary>
			/// The triangulations of the characters drawn so far.
			/// </summary>
			public CharTriangulationCache CharTriangulationCache
			{
				get { return charTriangulationCache_; }
			}

			private readonly CharTriangulationCache charTriangulationCache_ = new CharTriangulationCache();
		}

		private DrawContext parent_;
		private DxfInsert blockContext_;
		private readonly DxfModel model_;
		private readonly DxfLayout layout_;
		private readonly GraphicsConfig config_;
		private Matrix4D transform_;
		private bool inTextContext_;
	}
}
