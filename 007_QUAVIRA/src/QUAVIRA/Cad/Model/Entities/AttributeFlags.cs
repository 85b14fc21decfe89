namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Attribute flags.
	/// </summary>
	[System.Flags]
	public enum AttributeFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Invisible.</summary>
		Invisible = 1,
		/// <summary>Constant.</summary>
		Constant = 2,
		/// <summary>Verification required.</summary>
		VerificationRequired = 4,
		/// <summary>Preset.</summary>
		Preset = 8
	}
}
