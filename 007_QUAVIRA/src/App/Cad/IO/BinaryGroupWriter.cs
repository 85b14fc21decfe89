using System.IO;
using System.Text;

namespace QUAVIRA.Cad.IO {
	/// <summary>
	/// Implements a writer that outputs groups to an underlying binary stream.
	/// </summary>
	internal class BinaryGroupWriter : TagWriter {
		/// <summary>
		/// Constructs a binary group writer and writes to the specifed binary output
		/// stream.
		/// </summary>
		/// <param name="writer">Output is written to this writer.</param>
		/// <param name="encoding">Encoding to use for writing text.</param>
		internal BinaryGroupWriter( BinaryWriter writer, Encoding encoding ) {
			this.writer = writer;
			encoding_ = encoding;
		}

		internal Encoding Encoding {
			get { return encoding_; }
		}

		internal BinaryWriter Writer {
			get { return writer; }
		}

		protected internal virtual void WriteCode( int code ) {
			// Codes from 255 upward are written as the escape byte 255 followed by a 16-bit code,
			// which ReadCode reverses; 255 itself must be escaped or it would be read as the
			// escape.
			if ( code >= 255 ) {
				writer.Write( ( byte )255 );
				writer.Write( ( short )code );
				return;
			}

			writer.Write( ( byte )code );
		}

		public void WriteGroup(GroupValue group) {
			// Groups with code 999 are dropped in binary output.
			if (group.GroupCode == 999)
				return;
			WriteCode(group.GroupCode);
			DxfGroupCodeTable.WriteBinaryValue(group.GroupCode, group.Value, this);
		}

		public void WriteGroup(int groupCode, GroupValue group) {
			if (group.GroupCode == 999)
				return;
			WriteCode(group.GroupCode);
			DxfGroupCodeTable.WriteBinaryValue(groupCode, group.Value, this);
		}

		public void WriteInt16( GroupValue group ) {
			if ( group.GroupCode == 999 )
				return;
			WriteCode( group.GroupCode );
			DxfGroupCodeTable.WriteInt16( group.Value, this );
		}

		public void WriteUInt16( GroupValue group ) {
			if ( group.GroupCode == 999 )
				return;
			WriteCode( group.GroupCode );
			DxfGroupCodeTable.WriteUInt16( group.Value, this );
		}

		public void WriteString( GroupValue group ) {
			// Unlike the other writers, this one does not skip code 999.
			WriteCode( group.GroupCode );
			DxfGroupCodeTable.WriteStringValue( group.Value, this );
		}

		public void Flush() {
			writer.Flush();
		}

		public void Close() {
			writer.Close();
			writer = null;
		}

		protected internal BinaryWriter writer;
		private Encoding encoding_;
	}
}
