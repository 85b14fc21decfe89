using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.IO {
	/// <summary>
	/// Implements the difference between DXF binary format versions for reading:
	/// every group code is read as a 16 bit value.
	/// </summary>
	internal class WideBinaryGroupReader : BinaryGroupReader {
		internal WideBinaryGroupReader( BinaryReader reader, Encoding encoding )
			: base( reader, encoding ) {
		}

		/// <summary>
		/// In this format every code is a 16-bit value with no one-byte escape.
		/// </summary>
		protected internal override int ReadCode() {
			try {
				return Reader.ReadInt16();
			} 
			catch ( EndOfStreamException ) {
				return int.MinValue;
			}
		}
	}
}
