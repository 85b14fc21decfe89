using System.Text;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// A writer of one stream, as the 2007 and R13 writers hold them: besides the values, its
	/// position can be moved back to patch a size in.
	/// </summary>
	internal interface DwgFilerBase : DwgBitWriter
	{
		/// <summary>
		/// The encoding of the texts that the version stores as Unicode.
		/// </summary>
		Encoding ActiveEncoding { get; }

		long GetPositionInBits();

		void SetPositionInBits( long bitPosition );

		/// <summary>
		/// Merges the pending bits into the byte already in the stream, after a value was written
		/// over earlier data.
		/// </summary>
		void FlushPendingBits();

		/// <summary>
		/// Writes the size of an object's text data at the end of its data, followed by the bit
		/// that tells whether there is any.
		/// </summary>
		void ReserveBits( long bitCount );
	}
}
