/*
 * Holds a map from character codes to line-break classes, read from a compressed binary stream
 * through ZlibDecompressStream. parse expects a fixed byte signature, a zero version byte, a
 * zero-terminated version string of big-endian 16-bit units, a 32-bit count and that many key and
 * class records. After reading, it forces a few bracket characters and the hyphen to class BA.
 * Lookups return XX for codes not in the map, and IsLoaded reports whether a version string was
 * read. The shared Instance starts empty.
 */
using System.Collections.Generic ;
using System.IO ;
using System.IO.Compression ;
using System.Resources ;
using System.Text ;
using QUAVIRA.IO.Compression ;

namespace QUAVIRA.Cad.Model.Text
{
	internal class LineBreakTable
	{
		public const string LineBreakFileName = "linebreak.dat" ;

		public static readonly LineBreakTable Instance = new LineBreakTable() ;

		private static readonly byte[] signature =
		[
			0x50, 0x4c, 0x41, 0x4e, 0x54, 0x50, 0x53, 0x4d
		] ;

		private string version ;
		private static readonly byte[] reservedBytes = [0xa0, 0xa, 0xd, 0x1a] ;

		private readonly IDictionary<uint, GlyphKind> classes = new Dictionary<uint, GlyphKind>() ;

		private LineBreakTable()
		{
		}

		private void parse(Stream stream)
		{
			// Clearing first stops a reparse from keeping keys from an earlier stream.
			classes.Clear() ;
			using (var decompressStream = new ZlibDecompressStream(stream, false))
			{
				using (var binaryReader = new BinaryReader(decompressStream))
				{
					foreach (var expectedValue in signature)
					{
						// Any byte that differs from the signature stops parsing with an
						// IOException, leaving the map empty.
						if (binaryReader.ReadByte() != (byte)expectedValue)
							throw new IOException(StringLookup.GetString(14730)) ;
					}

					byte minor = binaryReader.ReadByte() ;
					// Only format version 0 is accepted, and the exception message includes the
					// byte that was read.
					if (minor != 0)
						throw new IOException(StringLookup.GetString(15065) + minor.ToString()) ;

					var stringBuilder = new StringBuilder(64) ;
					char c ;
					// A zero code unit ends the version string; if the stream ends before it,
					// ReadByte throws.
					while ((c = ReadChar16(binaryReader)) != char.MinValue)
						stringBuilder.Append(c) ;
					version = stringBuilder.ToString() ;

					uint count = ReadUInt32(binaryReader) ;
					// Reads count records of four key bytes plus one class byte each; a repeated
					// key makes Add throw.
					for (var index = 0 ; (long)(ulong)count > index ; ++index)
					{
						uint key = ReadUInt32(binaryReader) ;
						var lineBreakClass = (GlyphKind)binaryReader.ReadByte() ;
						classes.Add(key, lineBreakClass) ;
					}
				}
			}

			// These are applied after the stream data, so they override whatever classes the
			// stream gave these characters.
			foreach (char ch in new char[] { '(', ')', '[', ']', '{', '}', '-' })
			{
				classes[(uint)ch] = GlyphKind.BA ;
			}
		}

		private static char ReadChar16(BinaryReader reader)
		{
			byte b1 = reader.ReadByte() ;
			byte b2 = reader.ReadByte() ;
			// The high byte comes first, so 0x00 0x41 gives 'A'.
			return (char)(b1 << 8 | (uint)b2) ;
		}

		private static uint ReadUInt32(BinaryReader reader)
		{
			// Big-endian order, so the bytes 0x00 0x00 0x01 0x02 give 258.
			byte b1 = reader.ReadByte() ;
			byte b2 = reader.ReadByte() ;
			byte b3 = reader.ReadByte() ;
			byte b4 = reader.ReadByte() ;
			// The result is the full big-endian 32-bit value.
			return (uint)(b1 << 24 | b2 << 16 | b3 << 8 | b4) ;
		}

		public GlyphKind GetClass(uint key)
		{
			GlyphKind lineBreakClass ;
			// Unknown codes map to XX instead of throwing.
			if (!classes.TryGetValue(key, out lineBreakClass))
				return GlyphKind.XX ;
			return lineBreakClass ;
		}

		/// <summary>
		/// Performs the same lookup as GetClass, exposed as an indexer named Class.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Class")]
		public GlyphKind this[uint character]
		{
			get
			{
				GlyphKind lineBreakClass ;
				if (!classes.TryGetValue(character, out lineBreakClass))
					return GlyphKind.XX ;
				return lineBreakClass ;
			}
		}

		public string Version
		{
			get { return version ; }
		}

		public bool IsLoaded()
		{
			return version != null ;
		}
	}
}
