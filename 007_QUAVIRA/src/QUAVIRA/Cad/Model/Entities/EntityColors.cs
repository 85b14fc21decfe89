namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Entity colours by name.
	/// </summary>
	public static class EntityColors
	{
		/// <summary>
		/// The colour of the layer.
		/// </summary>
		public static readonly EntityColor ByLayer = EntityColor.ByLayer;
		/// <summary>
		/// The colour of the block reference.
		/// </summary>
		public static readonly EntityColor ByBlock = EntityColor.ByBlock;
		/// <summary>
		/// Green, index 3 of the indexed colour table.
		/// </summary>
		public static readonly EntityColor Green = EntityColor.CreateFromColorIndex( 3 );
	}
}
