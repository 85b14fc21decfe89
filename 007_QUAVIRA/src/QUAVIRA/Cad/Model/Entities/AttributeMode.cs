namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Whether an attribute holds one line or multiline text.
	/// </summary>
	public enum AttributeMode : byte
	{
		/// <summary>Single.</summary>
		Single = 1,
		/// <summary>Single line.</summary>
		SingleLine = 1,
		/// <summary>Multi line.</summary>
		MultiLine = 2,
		/// <summary>Constant multi line.</summary>
		ConstantMultiLine = 4
	}
}
