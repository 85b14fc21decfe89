using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity : IPlotPropertyOwner
	{
		/// <summary>
		/// Draws the entity as wireframe through the graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
		}

		/// <summary>
		/// Draws the entity as wireframe through the graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
		}

		/// <summary>
		/// Draws the entity as surfaces through the graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
		}

		/// <summary>
		/// Makes the drawable of the entity (wrapped with the entity, so that its colour, line
		/// weight and line type are looked up as it is drawn). <paramref name="drawableStore"/>
		/// keeps the drawables of blocks, so that block references share them; it may be null.
		/// </summary>
		public Drawing.Wireframe.EntityDrawable Draw( DrawContext.Wireframe context, Drawing.Wireframe.DrawableStore drawableStore )
		{
			Drawing.Wireframe.EntityDrawable drawable = new Drawing.Wireframe.EntityDrawable( this );
			DrawInternal( context, drawableStore, drawable );
			return drawable;
		}

		/// <summary>
		/// Sets the drawable of <paramref name="drawable"/>: by default what the entity draws through
		/// the wireframe graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Wireframe context, Drawing.Wireframe.DrawableStore drawableStore, Drawing.Wireframe.EntityDrawable drawable )
		{
			drawable.Drawable = Drawing.Wireframe.DrawableGraphicsFactory.CreateDrawable( this, context );
		}

		/// <summary>
		/// Adds the surface graphic elements of the entity to <paramref name="graphics"/>, within
		/// <paramref name="parentGraphicElementBlock"/> (null at the top level). Entities that draw
		/// surfaces as graphic elements override it; by default nothing is added.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Surface context, Drawing.Surface.Graphics graphics, Drawing.Surface.IGraphicElementBlock parentGraphicElementBlock )
		{
		}

		/// <summary>
		/// The transformation from the entity's own coordinate system to world coordinates;
		/// identity for entities given in world coordinates.
		/// </summary>
		public virtual Matrix4D Transform
		{
			get { return Matrix4D.Identity; }
		}

		/// <summary>
		/// The normal of the entity's plane, the Z axis by default.
		/// </summary>
		internal virtual Vector3D GetZAxis()
		{
			return Vector3D.ZAxis;
		}

		/// <summary>
		/// The normal of the entity's plane.
		/// </summary>
		public Vector3D GetNormal()
		{
			return GetZAxis();
		}

		/// <summary>
		/// The layer the entity is drawn on: on layer "0" inside a block, the block reference's.
		/// </summary>
		public DxfLayer GetLayer( DrawContext drawContext )
		{
			DxfLayer layer = layer_ ?? drawContext.Model.ZeroLayer;
			if ( drawContext.BlockContext != null && ( layer == null || layer.Name == "0" ) )
			{
				return drawContext.BlockContext.GetLayer( drawContext.ParentContext );
			}
			return layer;
		}

		/// <summary>
		/// The colour the entity is drawn with: by layer the layer's, by block the block
		/// reference's (white at the top level).
		/// </summary>
		public EntityColor GetEntityColor( DrawContext drawContext )
		{
			switch ( color_.ColorType )
			{
				case ColorType.ByLayer:
					DxfLayer layer = GetLayer( drawContext );
					return layer == null ? EntityColor.CreateFromColorIndex( 7 ) : EntityColor.CreateFrom( layer.Color );
				case ColorType.ByBlock:
					return drawContext.BlockContext == null
						? EntityColor.CreateFromColorIndex( 7 )
						: drawContext.BlockContext.GetEntityColor( drawContext.ParentContext );
				default:
					return color_;
			}
		}

		/// <summary>
		/// The line type the entity is drawn with: by layer the layer's, by block the block
		/// reference's (continuous at the top level).
		/// </summary>
		public DxfLineType GetLineType( DrawContext drawContext )
		{
			if ( IsByBlock( lineType_ ) )
			{
				return drawContext.BlockContext == null
					? drawContext.Model.ContinuousLineType
					: drawContext.BlockContext.GetLineType( drawContext.ParentContext );
			}
			if ( lineType_ == null || IsByLayer( lineType_ ) )
			{
				DxfLayer layer = GetLayer( drawContext );
				return layer == null || layer.LineType == null ? drawContext.Model.ContinuousLineType : layer.LineType;
			}
			return lineType_;
		}

		/// <summary>
		/// The scale of the line type pattern: the entity's times the drawing's ($LTSCALE).
		/// </summary>
		public double GetLineTypeScale( DrawContext drawContext )
		{
			return lineTypeScale_ * drawContext.Model.Header.LineTypeScale;
		}

		/// <summary>
		/// The line weight the entity is drawn with: by layer the layer's, by block the block
		/// reference's (the standard one at the top level).
		/// </summary>
		public short GetLineWeight( DrawContext drawContext )
		{
			switch ( lineWeight_ )
			{
				case global::QUAVIRA.Cad.Model.LineWeight.ByLayer:
					DxfLayer layer = GetLayer( drawContext );
					return layer == null ? global::QUAVIRA.Cad.Model.LineWeight.Standard : layer.LineWeight;
				case global::QUAVIRA.Cad.Model.LineWeight.ByBlock:
					return drawContext.BlockContext == null
						? global::QUAVIRA.Cad.Model.LineWeight.Standard
						: drawContext.BlockContext.GetLineWeight( drawContext.ParentContext );
				default:
					return lineWeight_;
			}
		}

		/// <summary>
		/// The alpha the entity is drawn with, 255 for opaque: by block the block reference's.
		/// </summary>
		public byte GetAlpha( DrawContext drawContext )
		{
			switch ( transparency_.TransparencyType )
			{
				case TransparencyType.ByValue:
					return transparency_.Alpha;
				case TransparencyType.ByBlock:
					return drawContext.BlockContext == null ? (byte)255 : drawContext.BlockContext.GetAlpha( drawContext.ParentContext );
				default:
					return 255;
			}
		}

		/// <summary>
		/// True when the entity is shown: it is visible and its layer is on and not frozen.
		/// </summary>
		public bool IsVisible( DrawContext drawContext, DxfLayer layer )
		{
			return IsVisibleInContext( drawContext, false );
		}

		/// <summary>
		/// True when the entity is shown in the context: it is visible and its layer is on and,
		/// unless <paramref name="ignoreFreezing"/>, not frozen.
		/// </summary>
		internal virtual bool IsVisibleInContext( DrawContext drawContext, bool ignoreFreezing )
		{
			return visible_ && shouldBeDrawn( drawContext, GetLayer( drawContext ), !ignoreFreezing );
		}

		/// <summary>
		/// True when the entity is drawn: it is visible (<paramref name="visible"/>) and its layer
		/// in the context is on and not frozen.
		/// </summary>
		public bool IsDrawable( DrawContext drawContext, bool visible )
		{
			return visible && shouldBeDrawn( drawContext, GetLayer( drawContext ), true );
		}

		/// <summary>
		/// True when things on the layer are drawn: the layer is on and, when
		/// <paramref name="checkFrozen"/> is set, not frozen; no layer draws.
		/// </summary>
		public static bool shouldBeDrawn( DrawContext drawContext, DxfLayer layer, bool checkFrozen )
		{
			return layer == null || layer.Enabled && !( checkFrozen && layer.Frozen );
		}

		/// <summary>
		/// True when the entity lies in paper space; inside a block, when the outermost block
		/// reference does.
		/// </summary>
		public bool InPaperSpace( DxfInsert rootBlockContext )
		{
			return rootBlockContext == null ? paperSpace_ : rootBlockContext.PaperSpace;
		}

		/// <summary>
		/// Applies to the context, when its drawables are drawn, a transformation the entity's
		/// drawables leave out; true then, with the state that undoes it. The entities give their
		/// drawables in world coordinates (their <see cref="Transform"/> already applied), so
		/// there is none: false.
		/// </summary>
		public bool TransformationApplied( DrawContext drawContext, out DrawContext.SavedEntityState state )
		{
			state = null;
			return false;
		}

		/// <summary>
		/// Applies the visual styles of the entity to the context; entities here have none of
		/// their own, so nothing is applied and false is returned.
		/// </summary>
		public bool ApplyVisualStyles( DrawContext drawContext, out DrawContext.SavedEntityState state )
		{
			state = null;
			return false;
		}

		private static bool IsByLayer( DxfLineType lineType )
		{
			return lineType != null && string.Equals( lineType.Name, "ByLayer", StringComparison.OrdinalIgnoreCase );
		}

		private static bool IsByBlock( DxfLineType lineType )
		{
			return lineType != null && string.Equals( lineType.Name, "ByBlock", StringComparison.OrdinalIgnoreCase );
		}
	}
}
