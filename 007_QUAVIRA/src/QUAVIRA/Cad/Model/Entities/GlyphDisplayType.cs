namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// When the glyph of a light shows.
	/// </summary>
	public enum GlyphDisplayType
	{
		/// <summary>Auto.</summary>
		Auto = 0,
		/// <summary>On.</summary>
		On = 1,
		/// <summary>Off.</summary>
		Off = 2
	}
}
