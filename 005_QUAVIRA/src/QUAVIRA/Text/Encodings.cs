using System.Text;

namespace QUAVIRA.Text
{
	/// <summary>
	/// The text encodings the library reads and writes with. The code-page encodings are got when
	/// asked for, so a platform without one fails only where it is used.
	/// </summary>
	public static class Encodings
	{
		/// <summary>
		/// 7-bit ASCII.
		/// </summary>
		public static readonly Encoding Ascii = Encoding.ASCII;

		/// <summary>
		/// UTF-16, little-endian.
		/// </summary>
		public static Encoding Utf16 => Encoding.Unicode;

		/// <summary>
		/// Japanese Shift-JIS.
		/// </summary>
		public static Encoding Dos932 => GetEncoding(932);

		/// <summary>
		/// Simplified Chinese GB2312.
		/// </summary>
		public static Encoding Gb2312 => GetEncoding(936);

		/// <summary>
		/// Traditional Chinese Big5.
		/// </summary>
		public static Encoding Ansi950 => GetEncoding(950);

		/// <summary>
		/// Korean Johab.
		/// </summary>
		public static Encoding Johab => GetEncoding(1361);

		/// <summary>
		/// The system's default ANSI code page.
		/// </summary>
		public static Encoding Default => Encoding.Default;

		public static Encoding GetEncoding(int codePage)
		{
			return Encoding.GetEncoding(codePage);
		}

		/// <summary>
		/// The code page number of an encoding.
		/// </summary>
		public static int GetCodePage(Encoding encoding)
		{
			return encoding.CodePage;
		}
	}
}
