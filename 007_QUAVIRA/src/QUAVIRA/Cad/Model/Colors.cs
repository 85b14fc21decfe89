namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Colours by name.
	/// </summary>
	public static class Colors
	{
		/// <summary>
		/// The default colour, <see cref="Color.Default"/>.
		/// </summary>
		public static readonly Color Default = Color.Default;
		/// <summary>
		/// Gray, index 8 of the indexed colour table.
		/// </summary>
		public static readonly Color Gray = Color.CreateFromColorIndex( 8 );
	}
}
