using System;
using System.Collections.Generic;
using System.Text;
namespace QUAVIRA.Pdf
{
	using Math = System.Math;
/// <summary>
	/// Simple byte buffer wrapper.
	/// </summary>
	public class ByteBuffer
	{
		#region Public methods

		/// <summary>
		/// Create default empty byte array.
		/// </summary>
		public ByteBuffer()
		{
			// A shared static empty array keeps a default buffer's Data non-null with Length zero,
			// so ToString and callers can read Data.Length.
			mData = s_empty;
		}

		/// <summary>
		/// Create a byte buffer that points to the specified byte array and has the
		/// specified length.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="size"></param>
		public ByteBuffer( byte[] data, int size )
		{
			// The array is kept by reference, not copied, and size is not checked against
			// data.Length; Length may be smaller than the array.
			mData = data;
			mSize = size;
		}

		/// <summary>
		/// Create byte buffer from byte array. The length of the byte buffer will be set
		/// to the specified array length.
		/// </summary>
		/// <param name="data"></param>
		public ByteBuffer( byte[] data )
		{
			mData = data;
			mSize = data.Length;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Get or set byte array, this may be larger than the actual length.
		/// </summary>
		public byte[] Data
		{
			get { return mData; }
			set { mData = value; }
		}

		/// <summary>
		/// Get or set current length. This may be smaller than the byte array length.
		/// </summary>
		public int Length
		{
			get { return mSize; }
			set { mSize = value; }
		}

		#endregion

		#region Overrides of Object

		public override string ToString()
		{
			return $"ByteBufer, Data.Length = {mData.Length}, Size = {mSize}";
		}

		#endregion

		#region Private fields

		private byte[] mData;
		/// <summary>
		/// The number of bytes that are buffered.
		/// </summary>
		private int mSize;
		private static byte[] s_empty = new byte[0];

		#endregion
	}
	/// <summary>
	/// Internal constants used by Pdf and associated classes.
	/// </summary>
	internal class PdfConstants
	{
		/// <summary>
		/// Standard EOF marker for page content and footer of the file.
		/// </summary>
		public const string EndOfFileMarker = "%%EOF";
		/// <summary>
		/// Begins a file footer on its own line. Specifies a byte offset from the
		/// beginning of the file for the first object in the file's cross-reference
		/// table.
		/// </summary>
		public const string StartXrefKeyword = "startxref";
		/// <summary>
		/// Marker that ends page contents. Specifies the beginning of the
		/// trailer directory on its own line.
		/// </summary>
		public const string TrailerKeyword = "trailer";
		/// <summary>
		/// 32 KB, the size of a typical file system buffer.
		/// </summary>
		public const int DefaultBufferSize = 32768;
	}
	#region PdfCrossReferenceTable

	/// <summary>
	/// Represents hte entire cross reference table.
	/// </summary>
	public class PdfCrossReferenceTable
	{
	}

	#endregion

	#region PdfDate

	/// <summary>
	/// Represents a Pdf document creation date.
	/// </summary>
	public class PdfDate : IPdfObject
	{
		/// <summary>
		/// Default constructor for the date field.
		/// </summary>
		public PdfDate()
		{
		}

		/// <summary>
		/// Create a PdfDate object with the specified date.
		/// </summary>
		/// <param name="value"> </param>
		public PdfDate( DateTime value )
		{
			mDateTime = value;
		}

		/// <summary>
		/// Get or set the date field. DateTime.
		/// </summary>
		public DateTime Value
		{
			get { return mDateTime; }
			set { mDateTime = value; }
		}

		#region Implementation of IPdfObject

		/// <summary>
		/// Serialize the PdfDate field.
		/// </summary>
		/// <param name="output"> </param>
		public void Write( ExtendedPdfOutput output )
		{
			StringBuilder sb = new StringBuilder();
			// Parentheses make this a PDF literal string; the "D:" prefix marks it as a date
			// string.
			sb.Append( '(' );
			sb.Append( "D:" );
			DateTime universalTime = mDateTime.ToUniversalTime();
			// The offset is local time minus UTC: +02:00 local gives dif = 2h, so a date written
			// at 14:30 local ends as "+02'00'". A Utc-kind value converts to itself and writes
			// 'Z'.
			TimeSpan dif = mDateTime - universalTime;
			// The digits are the value as stored, not the UTC time, so the offset that follows
			// must describe that same value.
			sb.Append( mDateTime.ToString( "yyyyMMddHHmmss" ) );
			// A local zone at zero offset also equals its universal time here, so it writes 'Z'
			// rather than "+00'00'".
			if( mDateTime == universalTime )
				sb.Append( 'Z' );
			else
			{
				if( dif > TimeSpan.Zero )
					sb.Append( '+' );
				else
					sb.Append( '-' );
				// Hours and minutes are taken as absolute values because the sign is already
				// written; -05:30 gives dif.Hours = -5 and dif.Minutes = -30, written as
				// "-05'30'".
				sb.Append( Math.Abs( dif.Hours ).ToString( "00" ) );
				sb.Append( '\'' );
				sb.Append( Math.Abs( dif.Minutes ).ToString( "00" ) );
				sb.Append( '\'' );
			}
			sb.Append( ')' );
			output.Write( sb.ToString() );
		}
		#endregion

		private DateTime mDateTime;
	}

	#endregion
	#region PdfGeneration

	/// <summary>
	/// Represents a Pdf generation.
	/// </summary>
	public class PdfGeneration
	{
	}

	#endregion

	#region PdfGenerationCollection

	/// <summary>
	/// Represents a record that contains possibly more than one generation for a specific object.
	/// </summary>
	public class PdfGenerationCollection : List<PdfGeneration>
	{
	}

	#endregion

	/// <summary>
	/// Pairs a written indirect object with its byte position in the file, both fixed at
	/// construction.
	/// </summary>
	internal class ObjectOffsetEntry
	{
		#region Constructor

		public ObjectOffsetEntry()
		{
		}

		/// <summary>
		/// The offset counts bytes from the start of the file.
		/// </summary>
		public ObjectOffsetEntry( IPdfIndirectObject obj, long offset )
		{
			m_obj = obj;
			m_offset = offset;
		}
		#endregion

		#region Properties

		public IPdfIndirectObject IndirectObject
		{
			get { return m_obj; }
		}

		public long Offset
		{
			get { return m_offset; }
		}

		#endregion

		#region Fields
		private readonly IPdfIndirectObject m_obj;
		private readonly long m_offset;
		#endregion
	}
}
