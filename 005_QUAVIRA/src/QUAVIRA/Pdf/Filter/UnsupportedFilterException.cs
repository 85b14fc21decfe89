using System;

namespace QUAVIRA.Pdf.Filter
{
	/// <summary>
	/// Thrown for a stream filter that the library cannot apply; the message names the filter.
	/// </summary>
	public class UnsupportedFilterException : Exception
	{
		public UnsupportedFilterException(string filterName)
			: base(filterName)
		{
		}
	}
}
