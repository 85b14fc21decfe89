/*
 * Shared byte arrays and numeric constants for reading and writing .dwg files.
 */
namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// This class holds constants that are used when reading (and writing) .dwg files.
	/// </summary>
	internal class DwgConstants
	{
		public static readonly byte[] sentinelBytes = new byte[]
		{ 0x95, 0xA0, 0x4E, 0x28, 0x99, 0x82, 0x1A, 0xE5,
		  0x5E, 0x41, 0xE0, 0x5F, 0x9D, 0x3A, 0x4D, 0x00 };

		/// <summary>
		/// Equals short.MaxValue; SentinelValue below is one less.
		/// </summary>
		public const short MaxValue = 32767;
		public const short SentinelValue = 32766;
		public const byte Marker28 = 0x1c;
		public const byte Marker29 = 0x1d;
		public const byte Marker30 = 0x1e;
		public const byte Marker31 = 0x1f;
		public const short Code11 = 0xb;
		public const short Code12 = 0xc;
		public const short Code13 = 0xd;
		/// <summary>
		/// Holds 24 ascending byte values, starting at 0.
		/// </summary>
		public static readonly byte[] sizeBuckets = new byte[]
		{ 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };
	}
}
