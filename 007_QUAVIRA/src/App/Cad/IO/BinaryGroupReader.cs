using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.IO {
	/// <summary>
	/// Implements a reader specialized for reading DXF in binary format.
	/// </summary>
	internal class BinaryGroupReader : HandleReader {
		/// <summary>
		/// Constructs a BinaryGroupReader that continues reading with the specified
		/// BinaryReader and encoding.
		/// </summary>
		/// <param name="reader">Reading binary data is continued with this 
		/// BinaryReader.</param>
		/// <param name="encoding">Encoding that is to be used when reading text.</param>
		internal BinaryGroupReader( BinaryReader reader, Encoding encoding ) {
			this.reader = reader;
			encoding_ = encoding;
			lineNumber_ = 1;
			buffer_ = new MemoryStream( 100 );
		}

		internal Encoding Encoding {
			get { return encoding_; }
		}

		internal MemoryStream Buffer {
			get { return buffer_; }
		}

		internal BinaryReader Reader {
			get { return reader; }
		}

		/// <summary>
		/// Codes below 255 take one byte; the byte 255 is an escape that means a 16-bit code
		/// follows. End of stream is reported as int.MinValue.
		/// </summary>
		protected internal virtual int ReadCode() {
			try {
				int code = reader.ReadByte();
				if ( code == 255 )
					code = reader.ReadInt16();
				return code;
			} 
			catch ( EndOfStreamException ) {
				return int.MinValue;
			}
		}

		/// <summary>
		/// Reads a group from the stream.
		/// </summary>
		/// <returns>Returns a group that is read from the stream, or
		/// GroupValue.Sentinel when there are no more groups to read.</returns>
		public GroupValue ReadGroup(DxfReader reader) {
			int code = ReadCode();
			if ( code == int.MinValue )
				return GroupValue.Sentinel;
			// Counts as if each group were two text lines, so line numbers stay comparable with
			// the text format.
			lineNumber_++;
			try {
				object value = DxfGroupCodeTable.ReadBinaryValue( code, this );
				lineNumber_++;
				return new GroupValue( code, value );
			} 
			catch ( EndOfStreamException ) {
				return GroupValue.Sentinel;
			}
		}

		/// <summary>
		/// Reads a group from the stream.
		/// </summary>
		/// <param name="expectedGroupCode">The expected group code that should be
		/// associated with value that we're to read. Cotextual information for
		/// reading the binary representation of a DXF value is based on the group 
		/// code. This parameter allows the reading of values with a
		/// group code as if it had another group code.</param>
		/// <returns>Returns a group that is read from the stream, or
		/// GroupValue.Sentinel when there are no more groups to read.</returns>
		/// <remarks>This method is useful for reading DXF input where the
		/// group codes in the stream are wrong. For example, in the Binary
		/// DXF output of the DXF/AutoCAD-compatible ODA Teigha products there's
		/// a bug where the extended data within entities (in group codes 1000-1004)
		/// are erroneously followed by group codes of 1010-1014. This is incorrect, 
		/// because the latter codes are already reserved for
		/// representing points. This means that reading binary DXF with the
		/// method <see cref="ReadGroup(DxfReader)"/> will result in errors.</remarks>
		public GroupValue ReadGroup(DxfReader reader, int expectedGroupCode) {
			int codeInFile = ReadCode();
			if (codeInFile == int.MinValue)
				return GroupValue.Sentinel;
			lineNumber_++;
			try {
				// The value is decoded by the expected code's type, while the returned group
				// reports the code found in the file.
				object value = DxfGroupCodeTable.ReadBinaryValue(expectedGroupCode, this);
				lineNumber_++;
				return new GroupValue(codeInFile, value);
			}
			catch (EndOfStreamException) {
				return GroupValue.Sentinel;
			}
		}

		public GroupValue ReadGroupRaw(DxfReader reader) {
			return ReadGroup(reader);
		}

		/// <summary>
		/// Close the BinaryReader passed into the constructor if its close
		/// parameter is true.
		/// </summary>
		/// <param name="close">If true the BinaryReade passed into the constructor
		/// will be closed. If false it will not be closed. In both cases the reference
		/// to the BinaryReader is released.</param>
		public void Close(bool close) {
			if (close) {
				if (reader != null) {
					reader.Close();
				}
			}
			reader = null;
		}

		/// <summary>
		/// Get a string describing the current position within the input.
		/// </summary>
		public string Location {
			get {
				return
					"In binary DXF file at offset " + reader.BaseStream.Position +
					" with line number " + lineNumber_;
			}
		}

		protected BinaryReader reader;
		private Encoding encoding_;
		private MemoryStream buffer_;
		private int lineNumber_;
	}
}
