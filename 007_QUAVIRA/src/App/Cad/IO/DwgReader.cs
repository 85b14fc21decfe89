using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.IO.Dwg.Dwg2004;
using QUAVIRA.Cad.Model;
using QUAVIRA.IO;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Reads a drawing from a DWG file: finds the file's version from its header, then reads the
	/// header variables, the object map and the objects into a <see cref="DxfModel"/>.
	/// </summary>
	public class DwgReader
	{
		private readonly Stream stream_;
		private readonly ReadConfig config_;
		private readonly MemoryPageCache memoryPageCache_ = new MemoryPageCache();
		private readonly Queue<ulong> handleQueue_ = new Queue<ulong>();
		private Encoding encoding_ = Encoding.GetEncoding( 1252 );

		public DwgReader( Stream stream, ReadConfig config )
		{
			stream_ = stream;
			config_ = config ?? new ReadConfig();
		}

		/// <summary>
		/// Reads the DWG file at <paramref name="filename"/>.
		/// </summary>
		public static DxfModel Read( string filename )
		{
			using ( Stream stream = File.OpenRead( filename ) )
			{
				return new DwgReader( stream, null ).Read();
			}
		}

		internal ReadConfig Config => config_;

		internal MemoryPageCache MemoryPageCache => memoryPageCache_;

		/// <summary>
		/// The handles of the objects still to be read.
		/// </summary>
		internal Queue<ulong> HandleQueue => handleQueue_;

		/// <summary>
		/// The encoding of the drawing's 8-bit texts, from the code page in the file header.
		/// </summary>
		internal Encoding Encoding => encoding_;

		/// <summary>
		/// Reads the drawing; a stream that holds no DWG file of a version read here throws a
		/// <see cref="DxfException"/>. Files of R13 to 2000 hold their sections at the places their
		/// file header gives; those of 2004 and later (but 2007) in compressed pages, which
		/// <see cref="ReadSections2004"/> gathers. 2007 files are not read: their pages are
		/// compressed in a form that no standing class decompresses.
		/// </summary>
		public DxfModel Read()
		{
			DxfVersion version = ReadVersion();
			if ( version == DxfVersion.Dxf21 )
			{
				throw new DxfException( "DWG files of version 2007 are not read: no decompressor of their pages stands." );
			}
			DxfModel model = new DxfModel( version, false );
			DwgDocumentBuilder builder = new DwgDocumentBuilder( model, new DxfMessageCollection(), config_ );
			builder.SetVersion( version );
			byte[] fileHeader = ReadExactly( stream_, 0, 21 );
			model.Header.AcadMaintenanceVersion = fileHeader[11];
			encoding_ = CodePageTable.GetEncoding( LittleEndianBitConverter.ToInt16( fileHeader, 19 ) );
			Stream headerStream = stream_;
			Stream objectStream = stream_;
			Dictionary<ulong, HandleEntry> handles;
			long headerPosition = 0;
			if ( version <= DxfVersion.Dxf15 )
			{
				Dictionary<int, long> sections = ReadSectionLocators();
				headerPosition = sections[0];
				handles = ReadObjectMap( stream_, sections[2] );
			}
			else
			{
				Dictionary<int, Stream> sections = ReadSections2004();
				headerStream = sections[HeaderSectionId];
				objectStream = sections[ObjectsSectionId];
				handles = ReadObjectMap( sections[HandlesSectionId], 0 );
			}
			DwgBitReader reader = DwgPrimitiveReader.Create( version, this, headerStream, false );
			reader.TextEncoding = encoding_;
			reader.Position = headerPosition;
			new DwgHeaderReader( this, reader, builder ).Read();
			if ( objectStream != headerStream )
			{
				reader = DwgPrimitiveReader.Create( version, this, objectStream, false );
				reader.TextEncoding = encoding_;
			}
			foreach ( ulong handle in handles.Keys )
			{
				handleQueue_.Enqueue( handle );
			}
			new DwgEntityReader( this, builder, reader, handles ).ReadAllObjects( delegate { } );
			builder.FinalizeDocument();
			if ( config_.CloseStreamAfterReading )
			{
				stream_.Close();
			}
			return model;
		}

		/// <summary>
		/// The version from the six characters that open the file, "AC1012" to "AC1032".
		/// </summary>
		private DxfVersion ReadVersion()
		{
			byte[] magic = new byte[6];
			stream_.Position = 0;
			if ( stream_.Read( magic, 0, 6 ) < 6 )
			{
				throw new DxfException( "The file is no DWG file." );
			}
			switch ( Encoding.ASCII.GetString( magic ) )
			{
				case "AC1012":
					return DxfVersion.Dxf13;
				case "AC1014":
					return DxfVersion.Dxf14;
				case "AC1015":
					return DxfVersion.Dxf15;
				case "AC1018":
					return DxfVersion.Dxf18;
				case "AC1021":
					return DxfVersion.Dxf21;
				case "AC1024":
					return DxfVersion.Dxf24;
				case "AC1027":
					return DxfVersion.Dxf27;
				case "AC1032":
					return DxfVersion.Dxf32;
				default:
					throw new DxfException( "The file is no DWG file." );
			}
		}

		/// <summary>
		/// The section locators of versions R13 to 2000, after the file header's first 25 bytes
		/// (number, start, size): 0 the header variables, 1 the classes, 2 the object map.
		/// </summary>
		private Dictionary<int, long> ReadSectionLocators()
		{
			int count = LittleEndianBitConverter.ToInt32( ReadExactly( stream_, 21, 4 ), 0 );
			byte[] records = ReadExactly( stream_, 25, count * 9 );
			Dictionary<int, long> sections = new Dictionary<int, long>();
			for ( int i = 0; i < count; i++ )
			{
				sections[records[i * 9]] = LittleEndianBitConverter.ToInt32( records, i * 9 + 1 );
			}
			if ( !sections.ContainsKey( 0 ) || !sections.ContainsKey( 2 ) )
			{
				throw new DxfException( "The DWG file has no header or object map." );
			}
			return sections;
		}

		/// <summary>
		/// The numbers that 2004 and later files give the sections read here; the writer counts them
		/// down from the header variables' section (DwgWriter2.AssignSectionNumbers).
		/// </summary>
		private const int HeaderSectionId = 1;
		private const int HandlesSectionId = 4;
		private const int ObjectsSectionId = 7;

		/// <summary>
		/// The sections of a 2004 or later file by their numbers, each gathered from its pages. The
		/// file header's 0x6C bytes at 0x80, encrypted with the random table, give the page map's
		/// address (less 0x100) at 0x54 and the section map's page number at 0x5C. The page map
		/// lists the pages' numbers and sizes, the pages lying one after the other from 0x100 on;
		/// the section map lists each section's size, page size, compression, number and pages.
		/// </summary>
		private Dictionary<int, Stream> ReadSections2004()
		{
			byte[] header = ReadExactly( stream_, 0x80, Dwg2004Utilities.HeaderLength );
			for ( int i = 0; i < header.Length; i++ )
			{
				header[i] ^= Dwg2004Utilities.randomTable[i];
			}
			Dwg2004FileHeader fileHeader = new Dwg2004FileHeader();
			fileHeader.ClaimsAddress = LittleEndianBitConverter.ToUInt64( header, 0x54 ) + 0x100;
			fileHeader.ClaimsSize = LittleEndianBitConverter.ToUInt32( header, 0x5C );
			Stream pageMap = ReadSystemPage( (long)fileHeader.ClaimsAddress, Dwg2004Utilities.SectionMagic1 );
			Dictionary<int, long> pageAddresses = new Dictionary<int, long>();
			long address = 0x100;
			while ( pageMap.Position + 8 <= pageMap.Length )
			{
				int number = ReadInt32( pageMap );
				int size = ReadInt32( pageMap );
				if ( number < 0 )
				{
					// A gap: its parent, left and right neighbours and a zero follow.
					pageMap.Position += 16;
				}
				else
				{
					pageAddresses[number] = address;
				}
				address += size;
			}
			Stream sectionMap = ReadSystemPage( PageAddress( pageAddresses, (int)fileHeader.ClaimsSize ), Dwg2004Utilities.SectionMagic2 );
			int sectionCount = ReadInt32( sectionMap );
			sectionMap.Position += 16;
			Dictionary<int, Stream> sections = new Dictionary<int, Stream>();
			for ( int i = 0; i < sectionCount; i++ )
			{
				Dwg2004SectionInfo section = new Dwg2004SectionInfo();
				section.Size = (ulong)ReadInt64( sectionMap );
				section.PageCount = ReadInt32( sectionMap );
				section.PageSize = ReadInt32( sectionMap );
				ReadInt32( sectionMap );
				section.CompressionType = ReadInt32( sectionMap );
				section.EncodingFlag = ReadInt32( sectionMap );
				section.Alignment = ReadInt32( sectionMap );
				sectionMap.Position += 64;
				byte[] data = new byte[section.Size];
				for ( int j = 0; j < section.PageCount; j++ )
				{
					Dwg2004PageEntry page = new Dwg2004PageEntry();
					page.Number = ReadInt32( sectionMap );
					page.PageIndex = ReadInt32( sectionMap );
					page.Offset2 = (ulong)ReadInt64( sectionMap );
					byte[] pageData = ReadDataPage( PageAddress( pageAddresses, page.Number ), section );
					if ( page.Offset2 < section.Size )
					{
						Array.Copy( pageData, 0, data, (long)page.Offset2, System.Math.Min( pageData.Length, (long)( section.Size - page.Offset2 ) ) );
					}
				}
				sections[section.EncodingFlag] = new MemoryStream( data );
			}
			if ( !sections.ContainsKey( HeaderSectionId ) || !sections.ContainsKey( HandlesSectionId ) || !sections.ContainsKey( ObjectsSectionId ) )
			{
				throw new DxfException( "The DWG file has no header, object map or objects." );
			}
			return sections;
		}

		private static long PageAddress( Dictionary<int, long> pageAddresses, int number )
		{
			long address;
			if ( !pageAddresses.TryGetValue( number, out address ) )
			{
				throw new DxfException( "The DWG file's page map has no page " + number + "." );
			}
			return address;
		}

		/// <summary>
		/// A page of the page map or the section map: its type, decompressed size, compressed size,
		/// compression (2: compressed) and checksum, then its data.
		/// </summary>
		private Stream ReadSystemPage( long address, int sectionType )
		{
			byte[] bytes = ReadExactly( stream_, address, 20 );
			Dwg2004PageHeader page = new Dwg2004PageHeader( LittleEndianBitConverter.ToInt32( bytes, 0 ) );
			page.DecompressedSize = LittleEndianBitConverter.ToInt32( bytes, 4 );
			page.CompressedSize = LittleEndianBitConverter.ToInt32( bytes, 8 );
			page.CompressionType = LittleEndianBitConverter.ToInt32( bytes, 12 );
			if ( page.SectionType != sectionType )
			{
				throw new DxfException( "The DWG file's page at " + address + " is no page of its maps." );
			}
			byte[] data = ReadExactly( stream_, address + 20, page.CompressedSize );
			if ( page.CompressionType != 2 )
			{
				return new MemoryStream( data );
			}
			return Lz77Decompressor.Decompress( new MemoryStream( data ), page.DecompressedSize );
		}

		/// <summary>
		/// A page of a section: a header of 32 bytes, each four of them encrypted with 0x4164536B
		/// and the page's address (its type, the section's number, the data's size, the page's
		/// size, its start in the section and two checksums), then the data, which decompresses to
		/// the section's page size.
		/// </summary>
		private byte[] ReadDataPage( long address, Dwg2004SectionInfo section )
		{
			byte[] header = ReadExactly( stream_, address, 32 );
			int mask = Dwg2004Utilities.SectionMagic4 ^ (int)address;
			for ( int i = 0; i < 32; i += 4 )
			{
				byte[] word = LittleEndianBitConverter.GetBytes( LittleEndianBitConverter.ToInt32( header, i ) ^ mask );
				Array.Copy( word, 0, header, i, 4 );
			}
			if ( LittleEndianBitConverter.ToInt32( header, 0 ) != Dwg2004Utilities.SectionMagic3 )
			{
				throw new DxfException( "The DWG file's page at " + address + " is no data page." );
			}
			byte[] data = ReadExactly( stream_, address + 32, LittleEndianBitConverter.ToInt32( header, 8 ) );
			if ( section.CompressionType != 2 )
			{
				return data;
			}
			return ( (MemoryStream)Lz77Decompressor.Decompress( new MemoryStream( data ), section.PageSize ) ).ToArray();
		}

		private static int ReadInt32( Stream stream )
		{
			return LittleEndianBitConverter.ToInt32( ReadExactly( stream, stream.Position, 4 ), 0 );
		}

		private static long ReadInt64( Stream stream )
		{
			return LittleEndianBitConverter.ToInt64( ReadExactly( stream, stream.Position, 8 ), 0 );
		}

		/// <summary>
		/// The object map: blocks of at most 2032 bytes, each its size (big-endian, the two size
		/// bytes counted) and then pairs of a handle and a file offset, both as differences to the
		/// pair before, and a CRC. A block of size 2 ends the map.
		/// </summary>
		private static Dictionary<ulong, HandleEntry> ReadObjectMap( Stream stream, long position )
		{
			Dictionary<ulong, HandleEntry> handles = new Dictionary<ulong, HandleEntry>();
			while ( true )
			{
				byte[] sizeBytes = ReadExactly( stream, position, 2 );
				int size = ( sizeBytes[0] << 8 ) | sizeBytes[1];
				if ( size <= 2 )
				{
					return handles;
				}
				MemoryStream block = new MemoryStream( ReadExactly( stream, position + 2, size - 2 ) );
				ulong handle = 0;
				long offset = 0;
				while ( block.Position < block.Length )
				{
					handle += DwgPrimitiveCodec.ReadUnsignedLongVarint( block );
					offset += ReadSignedVarint( block );
					handles[handle] = new HandleEntry( handle, offset );
				}
				position += size + 2;
			}
		}

		/// <summary>
		/// Seven bits a byte, lowest first, 0x80 telling that a byte follows; the last byte holds six
		/// bits and the sign in 0x40.
		/// </summary>
		private static long ReadSignedVarint( Stream stream )
		{
			long value = 0;
			int shift = 0;
			while ( true )
			{
				byte b = StreamHelpers.ReadRequiredByte( stream );
				if ( ( b & 0x80 ) == 0 )
				{
					value |= (long)( b & 0x3F ) << shift;
					return ( b & 0x40 ) != 0 ? -value : value;
				}
				value |= (long)( b & 0x7F ) << shift;
				shift += 7;
			}
		}

		private static byte[] ReadExactly( Stream stream, long position, int count )
		{
			if ( count < 0 || position < 0 || position + count > stream.Length )
			{
				throw new DxfException( "The DWG file ends before its data." );
			}
			stream.Position = position;
			byte[] bytes = new byte[count];
			if ( stream.Read( bytes, 0, count ) < count )
			{
				throw new DxfException( "The DWG file ends before its data." );
			}
			return bytes;
		}
	}
}
