namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The flags of a text style (DXF group code 70).
	/// </summary>
	[System.Flags]
	public enum TextStyleFlags : ushort
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>The style holds shapes, not a font.</summary>
		IsShape = 1,
		/// <summary>Text is drawn vertically.</summary>
		IsVertical = 4,
		/// <summary>The style depends on an external reference.</summary>
		IsExternallyDependent = 16,
		/// <summary>The external reference is resolved.</summary>
		IsExternallyResolved = 32,
		/// <summary>The style was referenced when the drawing was last edited.</summary>
		IsReferenced = 64,
	}
}
