using System.IO;
using System.Text;

namespace QUAVIRA.Cad.IO {
	/// <summary>
	/// Implements a writer that ouputs groups to a binary stream. The
	/// implementation differs from BinaryGroupWriter in that every group
	/// code is written as a 16 bit value.
	/// </summary>
	internal class WideBinaryGroupWriter : BinaryGroupWriter {
		internal WideBinaryGroupWriter( BinaryWriter writer, Encoding encoding )
			: base( writer, encoding ) {
		}

		protected internal override void WriteCode( int code ) {
			// Every code, even a small one, takes two bytes here, matching WideBinaryGroupReader.
			Writer.Write( ( short )code );
		}
	}
}
