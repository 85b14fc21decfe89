namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// LogStatistics.
	/// </summary>
    /// <remarks>
    /// It holds statistics of logging that took place in an <see cref="ILogger"/>.
    /// </remarks>
	/// <seealso cref="ILogger"/>
	public class LogStatistics
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="totalCount">Total count of messages logged.</param>
        /// <param name="debugCount">Total count of <see cref="Severity.Debug"/> <see cref="LogMessage"/>s.</param>
        /// <param name="warningCount">Total count of <see cref="Severity.Warning"/> <see cref="LogMessage"/>s.</param>
        /// <param name="errorCount">Total count of <see cref="Severity.Error"/> <see cref="LogMessage"/>s.</param>
		public LogStatistics(int totalCount, int debugCount, int warningCount, int errorCount)
		{
			// Counts are stored as passed. TotalCount is not derived from the other three, and
			// nothing checks them against each other, so this is a fixed snapshot.
			_totalCount = totalCount;
			_debugCount = debugCount;
			_warningCount = warningCount;
			_errorCount = errorCount;
		}

		/// <summary>
		/// Total count of <see cref="Severity.Debug"/> <see cref="LogMessage"/>s.
		/// </summary>
		public int DebugCount
		{
			get { return _debugCount; }
		}

		/// <summary>
		/// Total count of <see cref="Severity.Error"/> <see cref="LogMessage"/>s.
		/// </summary>
		public int ErrorCount
		{
			get { return _errorCount; }
		}

		/// <summary>
		/// Total count of messages logged.
		/// </summary>
		public int TotalCount
		{
			get { return _totalCount; }
		}

		/// <summary>
		/// Total count of <see cref="Severity.Warning"/> <see cref="LogMessage"/>s.
		/// </summary>
		public int WarningCount
		{
			get { return _warningCount; }
		}

		#region Private declarations

		private int _totalCount;
		private int _debugCount;
		private int _warningCount;
		private int _errorCount;

		#endregion
	}
}
