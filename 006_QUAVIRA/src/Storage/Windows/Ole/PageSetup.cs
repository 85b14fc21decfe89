/*
 * Decodes a binary page-setup record into read-only fields, and maps paper-kind codes to
 * System.Drawing.Printing.PaperSize values. The constructor consumes the stream in a fixed order:
 * two 32-byte name blocks, a small header, then a 32-bit flag word whose bits decide which
 * optional values are present. Fixed-width skipped values come between those optional values, and
 * a trailing raw byte block sized by the header comes last. A static dictionary built once in the
 * type initializer holds the paper sizes, and TryGetPaperSize is the only way the shown code reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;

namespace Storage.Windows.Ole
{
	/// <summary>
	/// Instances are immutable snapshots: every field is readonly and is set only by the
	/// constructor, which must be given a reader positioned at the start of a record.
	/// </summary>
	internal class PageSetup
	{
		/// <summary>
		/// Each bit tells the constructor whether one optional value is present in the stream. A
		/// cleared bit means nothing is read and a default is stored instead. Only bits tested in
		/// the constructor change how many bytes are consumed; any other bit that is set is carried
		/// in the flag word but not acted on.
		/// </summary>
		[Flags]
		public enum SetupFlags
		{
			HasPrintOrder = 1,
			HasPaperKind = 2,
			HasHorizontalDpi = 4,
			Unused8 = 8,
			HasScale = 0x10,
			Unused32 = 0x20,
			HasColorSetting = 0x40,
			Unused128 = 0x80,
			HasCopies = 0x100,
			HasPageStart = 0x200,
			HasOffset = 0x400,
			HasErrorPrint = 0x800,
			HasQuality = 0x1000,
			HasFitWidth = 0x2000,
			HasScaling = 0x4000,
			HasDraft = 0x8000,
			Unused65536 = 0x10000,
			Unused131072 = 0x20000,
			Unused262144 = 0x40000,
			Unused524288 = 0x80000,
			Unused1048576 = 0x100000,
			Unused2097152 = 0x200000,
			Unused4194304 = 0x400000,
			HasVerticalDpi = 0x800000,
			Unused16777216 = 0x1000000,
			HasDuplex = 0x2000000,
			HasCollate = 0x4000000,
			HasGridlines = 0x8000000,
			HasHeaderFooter = 0x10000000,
			Unused536870912 = 0x20000000,
			Unused1073741824 = 0x40000000
		}

		/// <summary>
		/// Backed by ushort because the constructor reads this value with ReadUInt16; a stored
		/// value outside the named members is still accepted by the cast.
		/// </summary>
		public enum PrintOrder : ushort
		{
			DownThenOver = 0,
			OverThenDown = 1,
			ReservedPrintOrder = 2
		}

		/// <summary>
		/// The ushort backing matches the 16-bit read in the constructor. Any code from 0 to 65535
		/// can end up in PaperType, including values with no named member, and TryGetPaperSize
		/// returns false for any code that has no dictionary entry.
		/// </summary>
		public enum PaperKind : ushort
		{
			Undefined = 0,
			Letter = 1,
			LetterSmall = 2,
			Tabloid = 3,
			Ledger = 4,
			Legal = 5,
			Statement = 6,
			Executive = 7,
			A3 = 8,
			A4 = 9,
			A4Small = 10,
			A5 = 11,
			B4 = 12,
			B5 = 13,
			Folio = 14,
			Quarto = 15,
			Standard10x14 = 16,
			Standard11x17 = 17,
			Note = 18,
			Envelope9 = 19,
			Envelope10 = 20,
			Envelope11 = 21,
			Envelope12 = 22,
			Envelope14 = 23,
			CSheet = 24,
			DSheet = 25,
			ESheet = 26,
			EnvelopeDL = 27,
			EnvelopeC5 = 28,
			EnvelopeC3 = 29,
			EnvelopeC4 = 30,
			EnvelopeC6 = 31,
			EnvelopeC65 = 32,
			EnvelopeB4 = 33,
			EnvelopeB5 = 34,
			EnvelopeB6 = 35,
			EnvelopeItaly = 36,
			EnvelopeMonarch = 37,
			EnvelopePersonal = 38,
			FanfoldUS = 39,
			FanfoldStdGerman = 40,
			FanfoldLegalGerman = 41,
			IsoB4 = 42,
			JapanesePostcard = 43,
			Standard9x11 = 44,
			Standard10x11 = 45,
			Standard15x11 = 46,
			InviteEnvelope = 47,
			Reserved48 = 48,
			Reserved49 = 49,
			LetterTransverse = 50,
			A4Transverse = 51,
			LetterExtraTransverse = 52,
			SuperA = 53,
			SuperB = 54,
			LetterPlus = 55,
			A4Plus = 56,
			A5Transverse = 57,
			B5Transverse = 58,
			A3Extra = 59,
			A5Extra = 60,
			B5Extra = 61,
			A2 = 62,
			A3Transverse = 63,
			A3ExtraTransverse = 64,
			DoubleJapanesePostcard = 65,
			Reserved66 = 66,
			Reserved67 = 67,
			Reserved68 = 68,
			Reserved69 = 69,
			Reserved70 = 70,
			Reserved71 = 71,
			Reserved72 = 0x48,
			Reserved73 = 0x49,
			Reserved74 = 74,
			Reserved75 = 75,
			Reserved76 = 76,
			Reserved77 = 77,
			Reserved78 = 78,
			Reserved79 = 79,
			Reserved80 = 80,
			Reserved81 = 81,
			Reserved82 = 82,
			Reserved83 = 83,
			Reserved84 = 84,
			Reserved85 = 85,
			Reserved86 = 86,
			Reserved87 = 87,
			Reserved88 = 88,
			Reserved89 = 89,
			Reserved90 = 90,
			Reserved91 = 91,
			Reserved92 = 92,
			Reserved93 = 93,
			Reserved94 = 94,
			Reserved95 = 95,
			Reserved96 = 96,
			Reserved97 = 97,
			Reserved98 = 98,
			Reserved99 = 99,
			Reserved100 = 100,
			Reserved101 = 101,
			Reserved102 = 102,
			Reserved103 = 103,
			Reserved104 = 104,
			Reserved105 = 105,
			Reserved106 = 106,
			Reserved107 = 107,
			Reserved108 = 108,
			Reserved109 = 109,
			Reserved110 = 110,
			Reserved111 = 111,
			Reserved112 = 112,
			Reserved113 = 113,
			Reserved114 = 114,
			Reserved115 = 115,
			Reserved116 = 116,
			Reserved117 = 117,
			Reserved118 = 118,
			Reserved119 = 119,
			Reserved120 = 120,
			Reserved121 = 121,
			Reserved122 = 122,
			Reserved123 = 123,
			Reserved124 = 124,
			Reserved125 = 125,
			Reserved126 = 126,
			Reserved127 = 127,
			Reserved128 = 128,
			Reserved129 = 129,
			Reserved130 = 130,
			Reserved131 = 131,
			Reserved132 = 132,
			Reserved133 = 133,
			Reserved134 = 134,
			Reserved135 = 135,
			Reserved136 = 136,
			Reserved137 = 137,
			Reserved138 = 138,
			Reserved139 = 139,
			Reserved140 = 140,
			Reserved141 = 141,
			Reserved142 = 142,
			Reserved143 = 143,
			Reserved144 = 144,
			Reserved145 = 145,
			Reserved146 = 146,
			Reserved147 = 147,
			Reserved148 = 148,
			Reserved149 = 149,
			Reserved150 = 150,
			Reserved151 = 151,
			Reserved152 = 152,
			Reserved153 = 153,
			Reserved154 = 154,
			Reserved155 = 155,
			Reserved156 = 156,
			Reserved157 = 157,
			Reserved158 = 158,
			Reserved159 = 159,
			Reserved160 = 160,
			Reserved161 = 161,
			Reserved162 = 162,
			Reserved163 = 163,
			Reserved164 = 164,
			Reserved165 = 165,
			Reserved166 = 166,
			Reserved167 = 167,
			Reserved168 = 168,
			Reserved169 = 169,
			Reserved170 = 170,
			Reserved171 = 171,
			Reserved172 = 172,
			Reserved173 = 173,
			Reserved174 = 174,
			Reserved175 = 175,
			Reserved176 = 176,
			Reserved177 = 177,
			Reserved178 = 178,
			Reserved179 = 179,
			Reserved180 = 180,
			Reserved181 = 181,
			Reserved182 = 182,
			Reserved183 = 183,
			Reserved184 = 184,
			Reserved185 = 185,
			Reserved186 = 186,
			Reserved187 = 187,
			Reserved188 = 188,
			Reserved189 = 189,
			Reserved190 = 190,
			Reserved191 = 191,
			Reserved192 = 192,
			Reserved193 = 193,
			Reserved194 = 194,
			Reserved195 = 195,
			Reserved196 = 196,
			Reserved197 = 197,
			Reserved198 = 198,
			Reserved199 = 199,
			Reserved200 = 200,
			Reserved201 = 201,
			Reserved202 = 202,
			Reserved203 = 203,
			Reserved204 = 204,
			Reserved205 = 205,
			Reserved206 = 206,
			Reserved207 = 207,
			Reserved208 = 208,
			Reserved209 = 209,
			Reserved210 = 210,
			Reserved211 = 211,
			Reserved212 = 212,
			Reserved213 = 213,
			Reserved214 = 214,
			Reserved215 = 215,
			Reserved216 = 216,
			Reserved217 = 217,
			Reserved218 = 218,
			Reserved219 = 219,
			Reserved220 = 220,
			Reserved221 = 221,
			Reserved222 = 222,
			Reserved223 = 223,
			Reserved224 = 224,
			Reserved225 = 225,
			Reserved226 = 226,
			Reserved227 = 227,
			Reserved228 = 228,
			Reserved229 = 229,
			Reserved230 = 230,
			Reserved231 = 231,
			Reserved232 = 232,
			Reserved233 = 233,
			Reserved234 = 234,
			Reserved235 = 235,
			Reserved236 = 236,
			Reserved237 = 237,
			Reserved238 = 238,
			Reserved239 = 239,
			Reserved240 = 240,
			Reserved241 = 241,
			Reserved242 = 242,
			Reserved243 = 243,
			Reserved244 = 244,
			Reserved245 = 245,
			Reserved246 = 246,
			Reserved247 = 247,
			Reserved248 = 248,
			Reserved249 = 249,
			Reserved250 = 250,
			Reserved251 = 251,
			Reserved252 = 252,
			Reserved253 = 253,
			Reserved254 = 254,
			Reserved255 = 255,
			Reserved256 = 256
		}

		/// <summary>
		/// The ushort-backed enums (ErrorPrintMode, PrintQuality, ScalingMode) are each filled from
		/// a 16-bit read, so changing their backing type would not change how many bytes are
		/// consumed.
		/// </summary>
		public enum ErrorPrintMode : ushort
		{
			Displayed = 0,
			Blank = 1,
			Dashes = 2
		}

		public enum PrintQuality : ushort
		{
			Draft = 0,
			Low = 1,
			Medium = 2,
			High = 3
		}

		public enum ScalingMode : ushort
		{
			None = 0,
			FitToPage = 1,
			Percent = 2,
			Custom = 3,
			Automatic = 4
		}

		/// <summary>
		/// ColorMode and the enums after it have the default int backing, matching the ReadInt32
		/// calls that fill them; their optional slots take 4 bytes each rather than 2.
		/// </summary>
		public enum ColorMode
		{
			Color = 0,
			Grayscale = 1,
			Monochrome = 2
		}

		public enum DuplexMode
		{
			Simplex = 0,
			DuplexLongEdge = 1,
			DuplexShortEdge = 2,
			ReservedDuplex3 = 3,
			ReservedDuplex4 = 4
		}

		public enum CollationMode
		{
			Off = 0,
			On = 1,
			Collated = 2,
			Uncollated = 3,
			ReservedCollate4 = 4
		}

		public enum GridlinesMode
		{
			None = 0,
			Printed = 1,
			Screen = 2,
			ReservedGridlines3 = 3
		}

		public enum HeaderFooterMode
		{
			None = 0,
			Header = 1,
			Footer = 2,
			BothHeaderFooter = 3,
			LeftSection = 4,
			CenterSection = 5,
			RightSection = 6,
			PageNumber = 7,
			Date = 8,
			Time = 9,
			FileName = 10
		}
		/// <summary>
		/// Field initializers run before the static constructor body, so this dictionary exists
		/// before the body fills it. After type initialization it is only read, through
		/// TryGetPaperSize.
		/// </summary>
		private static readonly Dictionary<PaperKind, PaperSize> PaperSizes = new Dictionary<PaperKind, PaperSize>();

		/// <summary>
		/// Both names come from fixed 32-byte blocks, so each has at most 32 characters and never
		/// contains the zero byte that ends it.
		/// </summary>
		public readonly string SheetName;
		public readonly string PrinterName;
		public readonly ushort Version;
		/// <summary>
		/// Read straight from the header with no flag test, so it is always present in the stream.
		/// </summary>
		public readonly ushort PaperLength;
		public readonly PrintOrder PageOrder;
		public readonly PaperKind PaperType;
		public readonly ushort HorizontalDpi;
		public readonly ushort VerticalDpi;
		public readonly ushort Scale;
		public readonly ushort Copies;
		public readonly ushort PageStart;
		public readonly short Offset;
		public readonly ErrorPrintMode ErrorPrint;
		public readonly PrintQuality Quality;
		public readonly ushort FitWidth;
		public readonly ScalingMode Scaling;
		public readonly bool Draft;
		public readonly ColorMode ColorSetting;
		public readonly DuplexMode Duplex;
		public readonly CollationMode Collate;
		public readonly GridlinesMode Gridlines;
		public readonly HeaderFooterMode HeaderFooter;
		/// <summary>
		/// Holds the trailing block whose length is the 16-bit count read in the header, so it
		/// never exceeds 65535 bytes. When that count is zero it refers to
		/// OleBinaryReader.EmptyBytes rather than a new array.
		/// </summary>
		public readonly byte[] RawData;

		public const short DefaultValue = 0;
		public const short AutomaticValue = -1;
		public const short UnspecifiedValue = -2;
		public const short UnknownValue = -3;
		public const short InvalidValue = -4;

		/// <summary>
		/// Reads strictly in stream order, so the order of these statements is the file layout.
		/// Moving, adding or removing a read shifts every later field. The fixed header is 76 bytes
		/// (32 + 32 + 2 + 2 + 2 + 2 + 4), and 34 more bytes are always consumed after the optional
		/// 16-bit values. For example, with flags 0x0103 the constructor reads PageOrder, PaperType
		/// and Copies as ushorts, leaves HorizontalDpi at 0 and Scale at 100, and then continues
		/// with the unconditional skips.
		/// </summary>
		internal PageSetup(BinaryReader reader)
		{
			SheetName = ReadFixedString(reader);
			PrinterName = ReadFixedString(reader);
			Version = reader.ReadUInt16();
			PaperLength = reader.ReadUInt16();
			// This ushort sits between PaperLength and the raw-data count and must be consumed to
			// keep the position aligned, but its value is discarded.
			reader.ReadUInt16();
			// Read into an int, so the count ranges from 0 to 65535 and is used later to size
			// RawData.
			int rawDataSize = reader.ReadUInt16();
			// The flag word is read before every optional value and governs all the conditional
			// reads that follow.
			SetupFlags flags = (SetupFlags)reader.ReadUInt32();
			// When the bit is clear the literal 0 is stored, which is the DownThenOver member; for
			// PaperType the same fallback gives Undefined.
			PageOrder = (PrintOrder)((flags & SetupFlags.HasPrintOrder) != 0 ? reader.ReadUInt16() : 0);
			PaperType = (PaperKind)((flags & SetupFlags.HasPaperKind) != 0 ? reader.ReadUInt16() : 0);
			HorizontalDpi = ((flags & SetupFlags.HasHorizontalDpi) != 0) ? reader.ReadUInt16() : ((ushort)0);
			// The vertical DPI is read directly after the horizontal one even though its flag bit
			// (0x800000) is far higher. The read order follows these statements, not bit order, so
			// sorting the reads by bit value would misplace every later field.
			VerticalDpi = ((flags & SetupFlags.HasVerticalDpi) != 0) ? reader.ReadUInt16() : ((ushort)0);
			// The fallbacks differ per field: an absent Scale becomes 100 and an absent Copies
			// becomes 1, while the other optional 16-bit values fall back to 0.
			Scale = ((flags & SetupFlags.HasScale) != 0) ? reader.ReadUInt16() : ((ushort)100);
			Copies = ((flags & SetupFlags.HasCopies) != 0) ? reader.ReadUInt16() : ((ushort)1);
			PageStart = ((flags & SetupFlags.HasPageStart) != 0) ? reader.ReadUInt16() : ((ushort)0);
			// Offset is the one optional 16-bit value read as signed, so a stored 0xFFFF yields -1
			// rather than 65535.
			Offset = ((flags & SetupFlags.HasOffset) != 0) ? reader.ReadInt16() : ((short)0);
			ErrorPrint = (ErrorPrintMode)((flags & SetupFlags.HasErrorPrint) != 0 ? reader.ReadUInt16() : 0);
			Quality = (PrintQuality)((flags & SetupFlags.HasQuality) != 0 ? reader.ReadUInt16() : 0);
			FitWidth = ((flags & SetupFlags.HasFitWidth) != 0) ? reader.ReadUInt16() : ((ushort)0);
			Scaling = (ScalingMode)((flags & SetupFlags.HasScaling) != 0 ? reader.ReadUInt16() : 0);
			// The short-circuit && ensures the ushort is only consumed when HasDraft is set; when
			// it is set, any nonzero value gives true. Rewriting this without short-circuiting
			// would read two bytes even when the flag is clear and misalign everything after it.
			Draft = (flags & SetupFlags.HasDraft) != 0 && reader.ReadUInt16() != 0;
			// These four reads (2 + 4 + 4 + 4 bytes) are always consumed and discarded, whatever
			// the flags say, so they keep their place in the layout.
			reader.ReadInt16();
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();
			// The first optional 32-bit value. From here on the optional slots are 4 bytes wide,
			// and the cast accepts any int even if it matches no ColorMode member.
			ColorSetting = (ColorMode)(((flags & SetupFlags.HasColorSetting) != 0) ? reader.ReadInt32() : 0);
			// An unconditional 4-byte skip between ColorSetting and Duplex; without it Duplex
			// would pick up the wrong bytes.
			reader.ReadInt32();
			// Duplex, Collate, Gridlines and HeaderFooter are read in this order only when their
			// own bits are set, each falling back to member 0 otherwise.
			Duplex = (DuplexMode)(((flags & SetupFlags.HasDuplex) != 0) ? reader.ReadInt32() : 0);
			Collate = (CollationMode)(((flags & SetupFlags.HasCollate) != 0) ? reader.ReadInt32() : 0);
			Gridlines = (GridlinesMode)(((flags & SetupFlags.HasGridlines) != 0) ? reader.ReadInt32() : 0);
			HeaderFooter = (HeaderFooterMode)(((flags & SetupFlags.HasHeaderFooter) != 0) ? reader.ReadInt32() : 0);
			// Sixteen more bytes are always consumed and discarded before the raw block, so
			// RawData starts at a fixed distance after the last optional value.
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();
			// A zero count returns early with the shared empty array, so no read is attempted for
			// an empty trailing block.
			if (rawDataSize == 0)
			{
				RawData = OleBinaryReader.EmptyBytes;
				return;
			}
			// The array is sized from the header count and handed to OleBinaryReader.ReadFully
			// with the underlying stream. That call bypasses the BinaryReader and consumes exactly
			// this block after all earlier reads.
			RawData = new byte[rawDataSize];
			OleBinaryReader.ReadFully(reader.BaseStream, RawData);
		}

		/// <summary>
		/// Always consumes a 32-byte block, regardless of where the text inside it ends, so the
		/// next read starts 32 bytes later.
		/// </summary>
		private static string ReadFixedString(BinaryReader reader)
		{
			// Read through reader.BaseStream rather than the BinaryReader, so the byte position
			// continues directly from the previous reads.
			byte[] array = new byte[32];
			OleBinaryReader.ReadFully(reader.BaseStream, array);
			int length = 0;
			// Scans for the first zero byte, stopping at 32 so a block with no zero byte yields
			// all 32 bytes. For example, the bytes of Sheet1 followed by a zero give length 6; a
			// block starting with zero gives an empty string.
			while (length < 32 && array[length] != 0)
			{
				length++;
			}
			// Only the bytes before the terminator are decoded with OleBinaryReader.AnsiEncoding;
			// padding after the first zero is ignored.
			return OleBinaryReader.AnsiEncoding.GetString(array, 0, length);
		}

		/// <summary>
		/// Converts inches to the hundredths-of-an-inch units that the PaperSize constructor takes.
		/// Math.Round with no mode rounds halves to even: 8.5 gives 850, 3.875 gives 387.5 and
		/// rounds to 388, and 4.125 gives 412.5 and rounds to 412.
		/// </summary>
		private static int InchesToHundredths(double a)
		{
			return (int)Math.Round(100.0 * a);
		}

		/// <summary>
		/// Divides by 25.4 millimetres per inch before scaling, so the result is also in hundredths
		/// of an inch. For example, 210 mm gives 826.77, which rounds to 827, and 297 mm gives
		/// 1169.29, which rounds to 1169.
		/// </summary>
		private static int MillimetersToHundredths(double a)
		{
			return (int)Math.Round(100.0 * a / 25.4);
		}

		/// <summary>
		/// Returns false and sets b to null for any kind without an entry, which covers Undefined,
		/// Reserved48, Reserved49, Reserved119 through Reserved256, and any numeric code outside
		/// the named members.
		/// </summary>
		public static bool TryGetPaperSize(PaperKind a, out PaperSize b)
		{
			return PaperSizes.TryGetValue(a, out b);
		}

		/// <summary>
		/// Runs once, before first use of the type, and fills the table with one assignment per
		/// kind. The indexer overwrites rather than throws if a key repeats. If
		/// StringTable.GetString throws here, the type initializer fails and the runtime wraps the
		/// error in a TypeInitializationException on every later use of PageSetup.
		/// </summary>
		static PageSetup()
		{
			// Each entry pairs a display name fetched from StringTable by numeric id with a width
			// then a height. Letter becomes 850 by 1100 hundredths of an inch.
			PaperSizes[PaperKind.Letter] = new PaperSize(StringTable.GetString(8198), InchesToHundredths(8.5), InchesToHundredths(11.0));
			PaperSizes[PaperKind.LetterSmall] = new PaperSize(StringTable.GetString(8254), InchesToHundredths(8.5), InchesToHundredths(11.0));
			PaperSizes[PaperKind.Tabloid] = new PaperSize(StringTable.GetString(8668), InchesToHundredths(11.0), InchesToHundredths(17.0));
			PaperSizes[PaperKind.Ledger] = new PaperSize(StringTable.GetString(8690), InchesToHundredths(17.0), InchesToHundredths(11.0));
			PaperSizes[PaperKind.Legal] = new PaperSize(StringTable.GetString(8679), InchesToHundredths(8.5), InchesToHundredths(14.0));
			PaperSizes[PaperKind.Statement] = new PaperSize(StringTable.GetString(11598), InchesToHundredths(5.5), InchesToHundredths(8.5));
			PaperSizes[PaperKind.Executive] = new PaperSize(StringTable.GetString(11628), InchesToHundredths(7.25), InchesToHundredths(10.5));
			// Sizes given in millimetres go through MillimetersToHundredths. A3 here is 297 by 420
			// mm, which becomes 1169 by 1654 hundredths of an inch.
			PaperSizes[PaperKind.A3] = new PaperSize(StringTable.GetString(11531), MillimetersToHundredths(297.0), MillimetersToHundredths(420.0));
			PaperSizes[PaperKind.A4] = new PaperSize(StringTable.GetString(11579), MillimetersToHundredths(210.0), MillimetersToHundredths(297.0));
			PaperSizes[PaperKind.A4Small] = new PaperSize(StringTable.GetString(11563), MillimetersToHundredths(210.0), MillimetersToHundredths(297.0));
			PaperSizes[PaperKind.A5] = new PaperSize(StringTable.GetString(9559), MillimetersToHundredths(148.0), MillimetersToHundredths(210.0));
			PaperSizes[PaperKind.B4] = new PaperSize(StringTable.GetString(9543), MillimetersToHundredths(257.0), MillimetersToHundredths(364.0));
			PaperSizes[PaperKind.B5] = new PaperSize(StringTable.GetString(9597), MillimetersToHundredths(182.0), MillimetersToHundredths(257.0));
			PaperSizes[PaperKind.Folio] = new PaperSize(StringTable.GetString(9491), InchesToHundredths(8.5), InchesToHundredths(13.0));
			PaperSizes[PaperKind.Quarto] = new PaperSize(StringTable.GetString(9479), MillimetersToHundredths(215.0), MillimetersToHundredths(275.0));
			PaperSizes[PaperKind.Standard10x14] = new PaperSize(StringTable.GetString(10061), InchesToHundredths(10.0), InchesToHundredths(14.0));
			PaperSizes[PaperKind.Standard11x17] = new PaperSize(StringTable.GetString(10104), InchesToHundredths(11.0), InchesToHundredths(17.0));
			PaperSizes[PaperKind.Note] = new PaperSize(StringTable.GetString(10083), InchesToHundredths(8.5), InchesToHundredths(11.0));
			// Fractional inch sizes show the half-to-even rounding: 3.875 by 8.875 inches becomes
			// 388 by 888, since 887.5 also rounds to the even neighbour.
			PaperSizes[PaperKind.Envelope9] = new PaperSize(StringTable.GetString(10009), InchesToHundredths(3.875), InchesToHundredths(8.875));
			PaperSizes[PaperKind.Envelope10] = new PaperSize(StringTable.GetString(10038), InchesToHundredths(4.125), InchesToHundredths(9.5));
			PaperSizes[PaperKind.Envelope11] = new PaperSize(StringTable.GetString(11772), InchesToHundredths(4.5), InchesToHundredths(10.375));
			PaperSizes[PaperKind.Envelope12] = new PaperSize(StringTable.GetString(11675), InchesToHundredths(4.75), InchesToHundredths(11.0));
			PaperSizes[PaperKind.Envelope14] = new PaperSize(StringTable.GetString(11705), InchesToHundredths(5.0), InchesToHundredths(11.0));
			PaperSizes[PaperKind.CSheet] = new PaperSize(StringTable.GetString(11604), InchesToHundredths(17.0), InchesToHundredths(22.0));
			PaperSizes[PaperKind.DSheet] = new PaperSize(StringTable.GetString(11585), InchesToHundredths(22.0), InchesToHundredths(34.0));
			PaperSizes[PaperKind.ESheet] = new PaperSize(StringTable.GetString(12257), InchesToHundredths(34.0), InchesToHundredths(44.0));
			PaperSizes[PaperKind.EnvelopeDL] = new PaperSize(StringTable.GetString(12270), MillimetersToHundredths(110.0), MillimetersToHundredths(220.0));
			PaperSizes[PaperKind.EnvelopeC5] = new PaperSize(StringTable.GetString(12166), MillimetersToHundredths(162.0), MillimetersToHundredths(229.0));
			PaperSizes[PaperKind.EnvelopeC3] = new PaperSize(StringTable.GetString(12223), MillimetersToHundredths(324.0), MillimetersToHundredths(458.0));
			PaperSizes[PaperKind.EnvelopeC4] = new PaperSize(StringTable.GetString(12120), MillimetersToHundredths(229.0), MillimetersToHundredths(324.0));
			PaperSizes[PaperKind.EnvelopeC6] = new PaperSize(StringTable.GetString(12145), MillimetersToHundredths(114.0), MillimetersToHundredths(162.0));
			PaperSizes[PaperKind.EnvelopeC65] = new PaperSize(StringTable.GetString(12138), MillimetersToHundredths(114.0), MillimetersToHundredths(229.0));
			PaperSizes[PaperKind.EnvelopeB4] = new PaperSize(StringTable.GetString(12036), MillimetersToHundredths(250.0), MillimetersToHundredths(353.0));
			PaperSizes[PaperKind.EnvelopeB5] = new PaperSize(StringTable.GetString(12093), MillimetersToHundredths(176.0), MillimetersToHundredths(250.0));
			// Width and height are passed as written, so an entry whose first number is larger,
			// such as 176 by 125 mm, is stored wider than it is tall.
			PaperSizes[PaperKind.EnvelopeB6] = new PaperSize(StringTable.GetString(11478), MillimetersToHundredths(176.0), MillimetersToHundredths(125.0));
			PaperSizes[PaperKind.EnvelopeItaly] = new PaperSize(StringTable.GetString(8427), MillimetersToHundredths(110.0), MillimetersToHundredths(230.0));
			PaperSizes[PaperKind.EnvelopeMonarch] = new PaperSize(StringTable.GetString(8321), InchesToHundredths(3.875), InchesToHundredths(7.5));
			PaperSizes[PaperKind.EnvelopePersonal] = new PaperSize(StringTable.GetString(8356), InchesToHundredths(3.625), InchesToHundredths(6.5));
			PaperSizes[PaperKind.FanfoldUS] = new PaperSize(StringTable.GetString(8263), InchesToHundredths(14.875), InchesToHundredths(11.0));
			PaperSizes[PaperKind.FanfoldStdGerman] = new PaperSize(StringTable.GetString(8293), InchesToHundredths(8.5), InchesToHundredths(12.0));
			PaperSizes[PaperKind.FanfoldLegalGerman] = new PaperSize(StringTable.GetString(9093), InchesToHundredths(8.5), InchesToHundredths(13.0));
			PaperSizes[PaperKind.IsoB4] = new PaperSize(StringTable.GetString(9128), MillimetersToHundredths(250.0), MillimetersToHundredths(353.0));
			PaperSizes[PaperKind.JapanesePostcard] = new PaperSize(StringTable.GetString(9054), MillimetersToHundredths(100.0), MillimetersToHundredths(148.0));
			PaperSizes[PaperKind.Standard9x11] = new PaperSize(StringTable.GetString(9085), InchesToHundredths(9.0), InchesToHundredths(11.0));
			PaperSizes[PaperKind.Standard10x11] = new PaperSize(StringTable.GetString(9063), InchesToHundredths(10.0), InchesToHundredths(11.0));
			PaperSizes[PaperKind.Standard15x11] = new PaperSize(StringTable.GetString(9899), InchesToHundredths(15.0), InchesToHundredths(11.0));
			PaperSizes[PaperKind.InviteEnvelope] = new PaperSize(StringTable.GetString(9814), MillimetersToHundredths(220.0), MillimetersToHundredths(220.0));
			PaperSizes[PaperKind.LetterTransverse] = new PaperSize(StringTable.GetString(9843), InchesToHundredths(9.5), InchesToHundredths(12.0));
			PaperSizes[PaperKind.A4Transverse] = new PaperSize(StringTable.GetString(9745), InchesToHundredths(9.5), InchesToHundredths(15.0));
			PaperSizes[PaperKind.LetterExtraTransverse] = new PaperSize(StringTable.GetString(9742), InchesToHundredths(11.69), InchesToHundredths(18.0));
			PaperSizes[PaperKind.SuperA] = new PaperSize(StringTable.GetString(9428), InchesToHundredths(9.27), InchesToHundredths(12.69));
			PaperSizes[PaperKind.SuperB] = new PaperSize(StringTable.GetString(9393), InchesToHundredths(8.5), InchesToHundredths(11.0));
			PaperSizes[PaperKind.LetterPlus] = new PaperSize(StringTable.GetString(9297), MillimetersToHundredths(210.0), MillimetersToHundredths(297.0));
			PaperSizes[PaperKind.A4Plus] = new PaperSize(StringTable.GetString(9451), InchesToHundredths(9.5), InchesToHundredths(12.0));
			PaperSizes[PaperKind.A5Transverse] = new PaperSize(StringTable.GetString(9421), MillimetersToHundredths(227.0), MillimetersToHundredths(356.0));
			PaperSizes[PaperKind.B5Transverse] = new PaperSize(StringTable.GetString(14916), MillimetersToHundredths(305.0), MillimetersToHundredths(487.0));
			PaperSizes[PaperKind.A3Extra] = new PaperSize(StringTable.GetString(14946), InchesToHundredths(8.5), InchesToHundredths(12.69));
			PaperSizes[PaperKind.A5Extra] = new PaperSize(StringTable.GetString(14848), MillimetersToHundredths(210.0), MillimetersToHundredths(330.0));
			PaperSizes[PaperKind.B5Extra] = new PaperSize(StringTable.GetString(14901), MillimetersToHundredths(148.0), MillimetersToHundredths(210.0));
			PaperSizes[PaperKind.A2] = new PaperSize(StringTable.GetString(15312), MillimetersToHundredths(182.0), MillimetersToHundredths(257.0));
			PaperSizes[PaperKind.A3Transverse] = new PaperSize(StringTable.GetString(9292), MillimetersToHundredths(322.0), MillimetersToHundredths(445.0));
			PaperSizes[PaperKind.A3ExtraTransverse] = new PaperSize(StringTable.GetString(9314), MillimetersToHundredths(174.0), MillimetersToHundredths(235.0));
			PaperSizes[PaperKind.DoubleJapanesePostcard] = new PaperSize(StringTable.GetString(9240), MillimetersToHundredths(201.0), MillimetersToHundredths(276.0));
			// Entries continue onto members named Reserved66 through Reserved118, so those codes
			// also resolve through TryGetPaperSize even though their enum names carry no size.
			PaperSizes[PaperKind.Reserved66] = new PaperSize(StringTable.GetString(9268), MillimetersToHundredths(420.0), MillimetersToHundredths(594.0));
			PaperSizes[PaperKind.Reserved67] = new PaperSize(StringTable.GetString(9252), MillimetersToHundredths(297.0), MillimetersToHundredths(420.0));
			PaperSizes[PaperKind.Reserved68] = new PaperSize(StringTable.GetString(8730), MillimetersToHundredths(322.0), MillimetersToHundredths(445.0));
			PaperSizes[PaperKind.Reserved69] = new PaperSize(StringTable.GetString(8763), MillimetersToHundredths(200.0), MillimetersToHundredths(148.0));
			PaperSizes[PaperKind.Reserved70] = new PaperSize(StringTable.GetString(9153), MillimetersToHundredths(105.0), MillimetersToHundredths(148.0));
			PaperSizes[PaperKind.Reserved71] = new PaperSize(StringTable.GetString(9201), MillimetersToHundredths(240.0), MillimetersToHundredths(332.0));
			PaperSizes[PaperKind.Reserved72] = new PaperSize(StringTable.GetString(9195), MillimetersToHundredths(216.0), MillimetersToHundredths(277.0));
			PaperSizes[PaperKind.Reserved73] = new PaperSize(StringTable.GetString(8606), MillimetersToHundredths(120.0), MillimetersToHundredths(235.0));
			PaperSizes[PaperKind.Reserved74] = new PaperSize(StringTable.GetString(8632), MillimetersToHundredths(90.0), MillimetersToHundredths(205.0));
			PaperSizes[PaperKind.Reserved75] = new PaperSize(StringTable.GetString(8530), InchesToHundredths(11.0), InchesToHundredths(8.5));
			PaperSizes[PaperKind.Reserved76] = new PaperSize(StringTable.GetString(8562), MillimetersToHundredths(420.0), MillimetersToHundredths(297.0));
			PaperSizes[PaperKind.Reserved77] = new PaperSize(StringTable.GetString(8554), MillimetersToHundredths(297.0), MillimetersToHundredths(210.0));
			PaperSizes[PaperKind.Reserved78] = new PaperSize(StringTable.GetString(8450), MillimetersToHundredths(210.0), MillimetersToHundredths(148.0));
			PaperSizes[PaperKind.Reserved79] = new PaperSize(StringTable.GetString(8506), MillimetersToHundredths(364.0), MillimetersToHundredths(257.0));
			PaperSizes[PaperKind.Reserved80] = new PaperSize(StringTable.GetString(9944), MillimetersToHundredths(257.0), MillimetersToHundredths(182.0));
			PaperSizes[PaperKind.Reserved81] = new PaperSize(StringTable.GetString(9974), MillimetersToHundredths(148.0), MillimetersToHundredths(100.0));
			PaperSizes[PaperKind.Reserved82] = new PaperSize(StringTable.GetString(9885), MillimetersToHundredths(148.0), MillimetersToHundredths(200.0));
			PaperSizes[PaperKind.Reserved83] = new PaperSize(StringTable.GetString(9773), MillimetersToHundredths(105.0), MillimetersToHundredths(148.0));
			PaperSizes[PaperKind.Reserved84] = new PaperSize(StringTable.GetString(10181), MillimetersToHundredths(332.0), MillimetersToHundredths(240.0));
			PaperSizes[PaperKind.Reserved85] = new PaperSize(StringTable.GetString(10215), MillimetersToHundredths(277.0), MillimetersToHundredths(216.0));
			PaperSizes[PaperKind.Reserved86] = new PaperSize(StringTable.GetString(10121), MillimetersToHundredths(235.0), MillimetersToHundredths(120.0));
			PaperSizes[PaperKind.Reserved87] = new PaperSize(StringTable.GetString(10155), MillimetersToHundredths(205.0), MillimetersToHundredths(90.0));
			PaperSizes[PaperKind.Reserved88] = new PaperSize(StringTable.GetString(8978), MillimetersToHundredths(128.0), MillimetersToHundredths(182.0));
			PaperSizes[PaperKind.Reserved89] = new PaperSize(StringTable.GetString(8968), MillimetersToHundredths(182.0), MillimetersToHundredths(128.0));
			PaperSizes[PaperKind.Reserved90] = new PaperSize(StringTable.GetString(8998), InchesToHundredths(12.0), InchesToHundredths(11.0));
			PaperSizes[PaperKind.Reserved91] = new PaperSize(StringTable.GetString(8401), MillimetersToHundredths(235.0), MillimetersToHundredths(105.0));
			PaperSizes[PaperKind.Reserved92] = new PaperSize(StringTable.GetString(8394), MillimetersToHundredths(105.0), MillimetersToHundredths(235.0));
			PaperSizes[PaperKind.Reserved93] = new PaperSize(StringTable.GetString(11471), MillimetersToHundredths(146.0), MillimetersToHundredths(215.0));
			// Some kinds share identical dimensions and differ only in the string id used for the
			// name, so code that matches on size alone cannot tell them apart.
			PaperSizes[PaperKind.Reserved94] = new PaperSize(StringTable.GetString(11492), MillimetersToHundredths(97.0), MillimetersToHundredths(151.0));
			PaperSizes[PaperKind.Reserved95] = new PaperSize(StringTable.GetString(11416), MillimetersToHundredths(97.0), MillimetersToHundredths(151.0));
			PaperSizes[PaperKind.Reserved96] = new PaperSize(StringTable.GetString(11441), MillimetersToHundredths(102.0), MillimetersToHundredths(165.0));
			PaperSizes[PaperKind.Reserved97] = new PaperSize(StringTable.GetString(11438), MillimetersToHundredths(102.0), MillimetersToHundredths(176.0));
			PaperSizes[PaperKind.Reserved98] = new PaperSize(StringTable.GetString(11339), MillimetersToHundredths(125.0), MillimetersToHundredths(176.0));
			PaperSizes[PaperKind.Reserved99] = new PaperSize(StringTable.GetString(11368), MillimetersToHundredths(110.0), MillimetersToHundredths(208.0));
			PaperSizes[PaperKind.Reserved100] = new PaperSize(StringTable.GetString(11269), MillimetersToHundredths(110.0), MillimetersToHundredths(220.0));
			PaperSizes[PaperKind.Reserved101] = new PaperSize(StringTable.GetString(11298), MillimetersToHundredths(120.0), MillimetersToHundredths(230.0));
			PaperSizes[PaperKind.Reserved102] = new PaperSize(StringTable.GetString(11743), MillimetersToHundredths(160.0), MillimetersToHundredths(230.0));
			PaperSizes[PaperKind.Reserved103] = new PaperSize(StringTable.GetString(9695), MillimetersToHundredths(120.0), MillimetersToHundredths(309.0));
			PaperSizes[PaperKind.Reserved104] = new PaperSize(StringTable.GetString(9724), MillimetersToHundredths(229.0), MillimetersToHundredths(324.0));
			PaperSizes[PaperKind.Reserved105] = new PaperSize(StringTable.GetString(9625), MillimetersToHundredths(324.0), MillimetersToHundredths(458.0));
			PaperSizes[PaperKind.Reserved106] = new PaperSize(StringTable.GetString(9655), MillimetersToHundredths(215.0), MillimetersToHundredths(146.0));
			PaperSizes[PaperKind.Reserved107] = new PaperSize(StringTable.GetString(9639), MillimetersToHundredths(151.0), MillimetersToHundredths(97.0));
			PaperSizes[PaperKind.Reserved108] = new PaperSize(StringTable.GetString(9531), MillimetersToHundredths(151.0), MillimetersToHundredths(97.0));
			PaperSizes[PaperKind.Reserved109] = new PaperSize(StringTable.GetString(15056), MillimetersToHundredths(165.0), MillimetersToHundredths(102.0));
			PaperSizes[PaperKind.Reserved110] = new PaperSize(StringTable.GetString(15093), MillimetersToHundredths(176.0), MillimetersToHundredths(102.0));
			PaperSizes[PaperKind.Reserved111] = new PaperSize(StringTable.GetString(15002), MillimetersToHundredths(176.0), MillimetersToHundredths(125.0));
			PaperSizes[PaperKind.Reserved112] = new PaperSize(StringTable.GetString(15039), MillimetersToHundredths(208.0), MillimetersToHundredths(110.0));
			PaperSizes[PaperKind.Reserved113] = new PaperSize(StringTable.GetString(8897), MillimetersToHundredths(220.0), MillimetersToHundredths(110.0));
			PaperSizes[PaperKind.Reserved114] = new PaperSize(StringTable.GetString(8934), MillimetersToHundredths(230.0), MillimetersToHundredths(120.0));
			PaperSizes[PaperKind.Reserved115] = new PaperSize(StringTable.GetString(8843), MillimetersToHundredths(230.0), MillimetersToHundredths(160.0));
			PaperSizes[PaperKind.Reserved116] = new PaperSize(StringTable.GetString(8784), MillimetersToHundredths(309.0), MillimetersToHundredths(120.0));
			PaperSizes[PaperKind.Reserved117] = new PaperSize(StringTable.GetString(8821), MillimetersToHundredths(324.0), MillimetersToHundredths(229.0));
			// This is the last entry added. Kinds past Reserved118 stay out of the table, and
			// TryGetPaperSize reports them as not found.
			PaperSizes[PaperKind.Reserved118] = new PaperSize(StringTable.GetString(15345), MillimetersToHundredths(458.0), MillimetersToHundredths(324.0));
		}
	}
}
