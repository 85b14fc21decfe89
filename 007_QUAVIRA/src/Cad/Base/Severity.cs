namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// How serious a logged or reported message is, from the least to the most serious.
	/// </summary>
	/// <seealso cref="LogMessage"/>
	public enum Severity
	{
		/// <summary>
		/// A message that helps to follow what the code does.
		/// </summary>
		Debug,
		/// <summary>
		/// A message that tells of something done, such as a record skipped on purpose.
		/// </summary>
		Information,
		/// <summary>
		/// Something unexpected that the reader or writer works around.
		/// </summary>
		Warning,
		/// <summary>
		/// Something that could not be done.
		/// </summary>
		Error,
		/// <summary>
		/// The data read is damaged.
		/// </summary>
		CorruptedData
	}
}
