namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How zeros are suppressed in dimension values (DIMZIN).
	/// </summary>
	public enum ZeroHandling : byte
	{
		/// <summary>Zero feet and exactly zero inches are suppressed.</summary>
		SuppressZeroFeetAndExactZeroInches = 0,
		/// <summary>Zero feet and exactly zero inches are shown.</summary>
		ShowZeroFeetAndExactZeroInches = 1,
		/// <summary>Zero feet are shown, zero inches suppressed.</summary>
		ShowZeroFeetSuppressZeroInches = 2,
		/// <summary>Zero feet are suppressed, zero inches shown.</summary>
		SuppressZeroFeetShowZeroInches = 3,
		/// <summary>Leading zeros of decimal values are suppressed.</summary>
		SuppressDecimalLeadingZeroes = 4,
		/// <summary>Trailing zeros of decimal values are suppressed.</summary>
		SuppressDecimalTrailingZeroes = 8,
		/// <summary>Leading and trailing zeros of decimal values are suppressed.</summary>
		SuppressDecimalLeadingAndTrailingZeroes = 12,
	}
}
