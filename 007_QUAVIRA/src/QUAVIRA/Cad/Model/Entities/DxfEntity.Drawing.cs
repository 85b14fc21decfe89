using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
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
		/// The normal of the entity's plane, the world Z axis by default.
		/// </summary>
		internal virtual Vector3D GetZAxis()
		{
			return Vector3D.ZAxis;
		}
	}
}
