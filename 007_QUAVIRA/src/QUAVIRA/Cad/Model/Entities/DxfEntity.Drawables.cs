using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
	{
		/// <summary>
		/// The drawable of the entity in the context, made through
		/// <see cref="DrawInternal(DrawContext.Wireframe, DrawableStore, EntityDrawable)"/>.
		/// </summary>
		public EntityDrawable Draw( DrawContext.Wireframe context, DrawableStore drawableStore )
		{
			EntityDrawable drawable = new EntityDrawable( this );
			DrawInternal( context, drawableStore, drawable );
			return drawable;
		}

		/// <summary>
		/// Fills the entity's drawable; the entity classes that draw as drawables override it.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Wireframe context, DrawableStore drawableStore, EntityDrawable drawable )
		{
		}

		/// <summary>
		/// Adds the entity's surfaces to the graphics; the entity classes that draw as surface
		/// graphic elements override it.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Surface context, Surface.Graphics graphics, Surface.IGraphicElementBlock parentGraphicElementBlock )
		{
		}
	}
}
