using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Dwg;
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
		/// <see cref="DxfException"/>.
		/// </summary>
		public DxfModel Read()
		{
			DxfVersion version = ReadVersion();
			if ( version > DxfVersion.Dxf15 )
			{
				throw new DxfException( "DWG files of version " + version + " are not read." );
			}
			DxfModel model = new DxfModel( version, false );
			DwgDocumentBuilder builder = new DwgDocumentBuilder( model, new DxfMessageCollection(), config_ );
			builder.SetVersion( version );
			Dictionary<int, long> sections = ReadSectionLocators( model );
			DwgBitReader reader = DwgPrimitiveReader.Create( version, this, stream_, false );
			reader.TextEncoding = encoding_;
			reader.Position = sections[0];
			new DwgHeaderReader( this, reader, builder ).Read();
			Dictionary<ulong, HandleEntry> handles = ReadObjectMap( sections[2] );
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
		/// The file header of versions R13 to 2000: the maintenance version at byte 11, the code page
		/// at byte 19, then the section locators (number, start, size): 0 the header variables, 1
		/// the classes, 2 the object map.
		/// </summary>
		private Dictionary<int, long> ReadSectionLocators( DxfModel model )
		{
			byte[] header = ReadExactly( 0, 25 );
			model.Header.AcadMaintenanceVersion = header[11];
			encoding_ = CodePageTable.GetEncoding( LittleEndianBitConverter.ToInt16( header, 19 ) );
			int count = LittleEndianBitConverter.ToInt32( header, 21 );
			byte[] records = ReadExactly( 25, count * 9 );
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
		/// The object map: blocks of at most 2032 bytes, each its size (big-endian, the two size
		/// bytes counted) and then pairs of a handle and a file offset, both as differences to the
		/// pair before, and a CRC. A block of size 2 ends the map.
		/// </summary>
		private Dictionary<ulong, HandleEntry> ReadObjectMap( long position )
		{
			Dictionary<ulong, HandleEntry> handles = new Dictionary<ulong, HandleEntry>();
			while ( true )
			{
				byte[] sizeBytes = ReadExactly( position, 2 );
				int size = ( sizeBytes[0] << 8 ) | sizeBytes[1];
				if ( size <= 2 )
				{
					return handles;
				}
				MemoryStream block = new MemoryStream( ReadExactly( position + 2, size - 2 ) );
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

		private byte[] ReadExactly( long position, int count )
		{
			if ( count < 0 || position < 0 || position + count > stream_.Length )
			{
				throw new DxfException( "The DWG file ends before its data." );
			}
			stream_.Position = position;
			byte[] bytes = new byte[count];
			if ( stream_.Read( bytes, 0, count ) < count )
			{
				throw new DxfException( "The DWG file ends before its data." );
			}
			return bytes;
		}
	}
}
