/*
 * Writes the classes section of a .dwg file. Each DxfClass in the model is bit-encoded into an
 * in-memory buffer. The buffer is then copied to the target stream between two fixed 16-byte
 * sentinels, passing through a CompressedWriter that supplies the CRC. WriteFile drives the whole
 * sequence, and Output exposes the filled buffer afterwards.
 */
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Handles the saving of the classes section of a .dwg drawing.
	/// </summary>
	internal class ClassSectionWriter
	{
		private Stream targetStream;
		private MemoryStream classData;
		private DwgBitWriter writer;
		private DxfModel model;

		public ClassSectionWriter( Stream stream, DxfModel dxfModel )
		{
			this.targetStream = stream;
			this.model = dxfModel;
			// Starts with 500 bytes of capacity and grows as classes are written.
			this.classData = new MemoryStream( 0x1f4 );
			// Strings are encoded with the encoding for the drawing's own code page, and the bit
			// layout follows the drawing's version.
			this.writer = DwgWriterBase.CreateContainerWriter( dxfModel.Header.AcadVersion, classData, QUAVIRA.Text.Encodings.GetEncoding( (int)dxfModel.Header.DrawingCodePage ) );
		}

		public MemoryStream Output
		{
			get
			{
				return classData;
			}
		}

		/// <summary>
		/// Saves the classes section to the output stream.
		/// </summary>
		public void WriteFile()
		{
			// Fills and flushes classData before anything else, because its length is written
			// ahead of its bytes.
			WriteClasses();
			targetStream.Write( startSentinel, 0, startSentinel.Length );
			CompressedWriter stream = new CompressedWriter( targetStream, 0xc0c1 );
			StreamHelpers.WriteInt32( stream, (int)classData.Length );
			// Newer files carry an extra zero Int32: any version above Dxf27, or a version above
			// Dxf21 with maintenance version over 3.
			if ( ( ( model.Header.AcadVersion > DxfVersion.Dxf21 ) && ( model.Header.AcadMaintenanceVersion > 3 ) ) || ( model.Header.AcadVersion > DxfVersion.Dxf27 ) )
			{
				StreamHelpers.WriteInt32( stream, 0 );
			}
			// GetBuffer can return more bytes than were written, so only Length bytes are copied.
			byte[] buffer = classData.GetBuffer();
			stream.Write( buffer, 0, (int)classData.Length );
			// The CRC goes straight to targetStream, outside the wrapper, after all the data has
			// passed through the wrapper.
			StreamHelpers.WriteUInt16( targetStream, stream.Crc );
			targetStream.Write( endSentinel, 0, endSentinel.Length );
			if ( model.Header.AcadVersion >= DxfVersion.Dxf18 )
			{
				StreamHelpers.WriteInt32( targetStream, 0 );
				StreamHelpers.WriteInt32( targetStream, 0 );
			}
		}

		/// <summary>
		/// Saves the classes to the output stream.
		/// </summary>
		private void WriteClasses()
		{
			if ( model.Header.AcadVersion >= DxfVersion.Dxf21 )
			{
				writer.WriteLongPlaceholder();
			}
			// Starts at 0, so an empty class list, or one with only non-positive numbers, writes
			// 0.
			short maxClassNumber = 0;
			foreach ( DxfClass @class in model.Classes )
			{
				if ( @class.ClassNumber > maxClassNumber )
				{
					maxClassNumber = @class.ClassNumber;
				}
			}
			if ( model.Header.AcadVersion >= DxfVersion.Dxf18 )
			{
				writer.WriteBitLong( maxClassNumber );
				writer.WriteBit( true );
			}
			foreach ( DxfClass c in model.Classes )
			{
				writer.WriteBitShort( c.ClassNumber );
				writer.WriteBitShort( (short)(c.GetEffectiveProxyFlags( model.Header.AcadVersion)) );
				writer.WriteString( c.ApplicationName );
				writer.WriteString( c.CPlusPlusClassName );
				writer.WriteString( c.DxfName );
				writer.WriteBit( c.WasAZombie );
				writer.WriteBitShort( c.ItemClassId );
				if ( model.Header.AcadVersion >= DxfVersion.Dxf18 )
				{
					writer.WriteBitLong( 1 );
					// The value is cast to short first, so only the low 16 bits of DwgVersion are
					// written.
					writer.WriteBitLong( (short)(c.DwgVersion) );
					writer.WriteBitLong( c.MaintenanceVersion );
					writer.WriteBitLong( 0 );
					writer.WriteBitLong( 0 );
				}
			}
			// Pushes any buffered bits into classData before WriteFile reads its length.
			writer.Flush();
		}

		/// <summary>
		/// Sentinel bytes at the start of the classes section.
		/// </summary>
		private static readonly byte[] startSentinel = {
			0x8d, 0xa1, 0xc4, 0xb8, 0xc4, 0xa9, 0xf8, 0xc5,
			0xc0, 0xdc, 0xf4, 0x5f, 0xe7, 0xcf, 0xb6, 0x8a
		};

		/// <summary>
		/// Sentinel bytes at the end of the classes section.
		/// </summary>
		private static readonly byte[] endSentinel = {
			0x72, 0x5e, 0x3b, 0x47, 0x3b, 0x56, 0x07, 0x3a,
			0x3f, 0x23, 0x0b, 0xa0, 0x18, 0x30, 0x49, 0x75
		};
	}
}
