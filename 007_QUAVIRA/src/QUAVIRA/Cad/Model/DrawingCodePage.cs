namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The code page of the 8-bit texts of a drawing. Each value is the Windows code page number,
	/// so <c>(int)codePage</c> is handed to the encoding lookup and an encoding's code page casts
	/// back to it.
	/// </summary>
	public enum DrawingCodePage
	{
		Unknown = 0,
		Ascii = 20127,
		Iso8859_1 = 28591,
		Iso8859_2 = 28592,
		Iso8859_3 = 28593,
		Iso8859_4 = 28594,
		Iso8859_5 = 28595,
		Iso8859_6 = 28596,
		Iso8859_7 = 28597,
		Iso8859_8 = 28598,
		Iso8859_9 = 28599,
		Dos437 = 437,
		Dos850 = 850,
		Dos852 = 852,
		Dos855 = 855,
		Dos857 = 857,
		Dos860 = 860,
		Dos861 = 861,
		Dos863 = 863,
		Dos864 = 864,
		Dos865 = 865,
		Dos866 = 866,
		Dos869 = 869,
		Dos932 = 932,
		MacRoman = 10000,
		Ansi950 = 950,
		Ksc5601 = 949,
		Johab = 1361,
		Ansi1250 = 1250,
		Ansi1251 = 1251,
		Ansi1252 = 1252,
		Ansi1253 = 1253,
		Ansi1254 = 1254,
		Ansi1255 = 1255,
		Ansi1256 = 1256,
		Ansi1257 = 1257,
		Ansi1258 = 1258,
		Windows874 = 874,
		Gb2312 = 936,
		Utf16 = 1200
	}
}
