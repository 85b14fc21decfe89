using System.Text;

namespace QUAVIRA.Text
{
	/// <summary>
	/// The text encodings the library reads and writes with.
	/// </summary>
	public static class Encodings
	{
		/// <summary>
		/// 7-bit ASCII.
		/// </summary>
		public static readonly Encoding Ascii = Encoding.ASCII;
	}
}
