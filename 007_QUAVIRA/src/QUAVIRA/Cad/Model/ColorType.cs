namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How a colour is given; the values are the colour method codes that DWG and DXF files store
	/// in the high byte of a colour.
	/// </summary>
	public enum ColorType : byte
	{
		/// <summary>
		/// The colour of the layer.
		/// </summary>
		ByLayer = 0xC0,
		/// <summary>
		/// The colour of the block reference.
		/// </summary>
		ByBlock = 0xC1,
		/// <summary>
		/// A red, green and blue value.
		/// </summary>
		ByColor = 0xC2,
		/// <summary>
		/// An index into the indexed colour table.
		/// </summary>
		ByColorIndex = 0xC3,
		/// <summary>
		/// No colour.
		/// </summary>
		None = 0xC8,
	}
}
