namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces {
	/// <summary>
	/// The words of the enumerated values of sub-surface data.
	/// </summary>
	internal static class Tokens {
		public const string ExactToken = "exact";
		public const string SummaryToken = "summary";
		public const string NoneToken = "none";
		public const string HistoricalToken = "historical";
		public const string OptimalToken = "optimal";
		public const string OpenToken = "open";
		public const string ClosedToken = "closed";
		public const string OpenV0Token = "openv0";
		public const string OpenVnToken = "openvn";
		public const string SmoothToken = "smooth";
		public const string StripToken = "strip";
	}

	/// <summary>
	/// Words with a meaning of their own in SAT data.
	/// </summary>
	internal static class SatTokenConstants {
		/// <summary>
		/// Stands in place of a sub-entity written before, followed by its number.
		/// </summary>
		public const string Pointer = "ref";
	}
}
