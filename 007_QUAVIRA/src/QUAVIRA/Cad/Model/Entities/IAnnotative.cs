namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// An entity that can be annotative: its size follows the annotation scales of the viewports
	/// that show it. The DXF reader asks it of the first entity of a block, when it turns the
	/// block's scale-specific context data into one clone per scale.
	/// </summary>
	public interface IAnnotative
	{
		/// <summary>
		/// Gets or sets whether the entity is annotative.
		/// </summary>
		bool IsAnnotative { get; set; }
	}
}
