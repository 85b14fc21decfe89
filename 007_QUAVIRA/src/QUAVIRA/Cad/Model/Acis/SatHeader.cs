namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// The header of a SAT file: the lines after the version and before the first record.
	/// </summary>
	public class SatHeader {
		private string date_ = string.Empty;

		public int NumberOfRecords { get; set; }

		/// <summary>
		/// The number of top-level entities (bodies).
		/// </summary>
		public int EntityCount { get; set; }

		public bool HistorySaved { get; set; }

		public string Product { get; set; } = string.Empty;

		public string AcisVersion { get; set; } = string.Empty;

		/// <summary>
		/// Millimetres per model unit; -1 when not known.
		/// </summary>
		public double MmPerUnit { get; set; } = -1.0;

		public double AbsoluteResolution { get; set; } = 1E-06;

		public double NormalResolution { get; set; } = 1E-10;

		/// <summary>
		/// The date as the file writes it.
		/// </summary>
		public string GetDate() {
			return date_;
		}

		public void SetDate( string date ) {
			date_ = date;
		}
	}
}
