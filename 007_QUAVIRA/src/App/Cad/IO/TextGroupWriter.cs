/*
 * Writes DXF groups as text, two lines per group: a code line from WriteCode, then a value line.
 * The value line comes from the group's own string, from its value formatted as another group
 * code, or from the DxfGroupCodeTable 16-bit formatters. Close closes the TextWriter and drops the
 * reference to it.
 */
using System.Globalization;
using System.IO;

namespace QUAVIRA.Cad.IO {
	internal class TextGroupWriter : TagWriter {
		private TextWriter writer_;

		public TextGroupWriter( TextWriter writer ) {
			writer_ = writer;
		}

		public void WriteGroup( GroupValue group ) {
			WriteCode( group.GroupCode );
			writer_.WriteLine( group.StringValue );
		}

		/// <summary>
		/// The code line keeps the group's own code; only the value text is formatted as if the
		/// group had groupCode.
		/// </summary>
		public void WriteGroup(int groupCode, GroupValue group ) {
			WriteCode( group.GroupCode );
			writer_.WriteLine( group.GetStringValue( groupCode ) );
		}

		public void WriteInt16( GroupValue group ) {
			WriteCode( group.GroupCode );
			writer_.WriteLine( DxfGroupCodeTable.FormatInt16( group.Value ) );
		}

		public void WriteUInt16( GroupValue group ) {
			WriteCode( group.GroupCode );
			writer_.WriteLine( DxfGroupCodeTable.FormatUInt16( group.Value ) );
		}

		public void WriteString( GroupValue group ) {
			WriteCode( group.GroupCode );
			writer_.WriteLine( ( string )group.Value );
		}

		public void Flush() {
			writer_.Flush();
		}

		public void Close() {
			writer_.Close();
			writer_ = null;
		}

		/// <summary>
		/// Right-aligns the code in three characters: 5 becomes "  5", 70 becomes " 70", and 330 or
		/// 1000 are written unpadded. InvariantCulture keeps the digits independent of the current
		/// culture.
		/// </summary>
		private void WriteCode( int code ) {
			if ( code < 10 )
				writer_.WriteLine( "  " + code.ToString( CultureInfo.InvariantCulture ) );
			else if ( code < 100 )
				writer_.WriteLine( " " + code.ToString( CultureInfo.InvariantCulture ) );
			else
				writer_.WriteLine( code.ToString( CultureInfo.InvariantCulture ) );
		}
	}
}
