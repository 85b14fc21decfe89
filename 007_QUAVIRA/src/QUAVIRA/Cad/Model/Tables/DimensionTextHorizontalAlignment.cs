namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The horizontal place of the dimension text (DIMJUST).
	/// </summary>
	public enum DimensionTextHorizontalAlignment : byte
	{
		/// <summary>Centered between the extension lines.</summary>
		Centered = 0,
		/// <summary>Next to the first extension line.</summary>
		FirstExtensionLine = 1,
		/// <summary>Next to the second extension line.</summary>
		SecondExtensionLine = 2,
		/// <summary>Above the first extension line.</summary>
		AboveFirstExtensionLine = 3,
		/// <summary>Above the second extension line.</summary>
		AboveSecondExtensionLine = 4,
	}
}
