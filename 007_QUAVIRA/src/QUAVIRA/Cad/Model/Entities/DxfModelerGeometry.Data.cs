using System.IO;
using System.Text;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfModelerGeometry
	{
		/// <summary>
		/// The header a binary (SAB) stream starts with in a DWG record.
		/// </summary>
		internal static readonly byte[] sabText = Encoding.ASCII.GetBytes( "ACIS BinaryFile" );

		/// <summary>
		/// One line of ACIS text as DXF stores it: each printable character c is written as
		/// 159 - c (the encoding is its own inverse).
		/// </summary>
		internal static string Decrypt( string text )
		{
			char[] chars = text.ToCharArray();
			for ( int i = 0; i < chars.Length; ++i )
				if ( chars[i] > ' ' )
					chars[i] = (char)( 159 - chars[i] );
			return new string( chars );
		}

		/// <summary>
		/// Decodes ACIS text bytes as a DWG record stores them (see <see cref="Decrypt"/>), in
		/// place.
		/// </summary>
		internal static void DecodeData( byte[] data, int offset, int length )
		{
			for ( int i = offset; i < offset + length; ++i )
				if ( data[i] > (byte)' ' )
					data[i] = (byte)( 159 - data[i] );
		}

		/// <summary>
		/// Encodes ACIS text bytes for a DWG record, in place (the encoding is its own inverse).
		/// </summary>
		internal static void EncryptSat( byte[] data, int offset, int length )
		{
			DecodeData( data, offset, length );
		}

		/// <summary>
		/// Takes the ACIS data of a DWG record: text (SAT) or, when it starts with the binary
		/// header, a binary (SAB) stream. False when the stream holds nothing.
		/// </summary>
		internal bool LoadData( Stream stream )
		{
			MemoryStream data = new MemoryStream();
			stream.CopyTo( data );
			if ( data.Length == 0 )
				return false;
			return RestoreAcisTextBuffer( data );
		}

		/// <summary>
		/// Takes ACIS data stored apart from the entity (a DXF file's ACDSDATA section): binary
		/// (kept without its header) when it starts with the binary header, else text. False
		/// when it is empty.
		/// </summary>
		internal bool RestoreAcisTextBuffer( Stream stream )
		{
			MemoryStream data = new MemoryStream();
			stream.CopyTo( data );
			byte[] bytes = data.ToArray();
			if ( bytes.Length == 0 )
				return false;
			bool binary = bytes.Length >= sabText.Length;
			for ( int i = 0; binary && i < sabText.Length; ++i )
				binary = bytes[i] == sabText[i];
			isSab_ = binary;
			isEmpty_ = false;
			if ( binary )
				sabStream_ = new MemoryStream( bytes, sabText.Length, bytes.Length - sabText.Length, false );
			else
				satText_ = Encoding.ASCII.GetString( bytes );
			return true;
		}
	}
}
