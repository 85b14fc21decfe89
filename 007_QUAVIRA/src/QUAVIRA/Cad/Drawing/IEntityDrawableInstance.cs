using QUAVIRA.Cad.Drawing.Wireframe;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The instance drawing an entity, which a drawer is told about as it begins the entity.
	/// </summary>
	public interface IEntityDrawableInstance : IDrawableInstance
	{
		/// <summary>
		/// The drawable of the entity.
		/// </summary>
		EntityDrawable EntityDrawable { get; }

		/// <summary>
		/// Whether the entity is selected.
		/// </summary>
		bool IsSelected { get; set; }
	}
}
