namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Alignment of a swept profile to its path.
	/// </summary>
	public enum SweepAlignment
	{
		/// <summary>No alignment.</summary>
		NoAlignment = 0,
		/// <summary>Align sweep entity to path.</summary>
		AlignSweepEntityToPath = 1,
		/// <summary>Translate sweep entity to path.</summary>
		TranslateSweepEntityToPath = 2,
		/// <summary>Translate path to sweep entity.</summary>
		TranslatePathToSweepEntity = 3
	}
}
