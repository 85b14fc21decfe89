using System;
using QUAVIRA.Cad.Model;
using System.IO;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.IO {
	/// <summary>
	/// Implements a reader for groups in text format.
	/// </summary>
	internal class TextGroupReader : HandleReader {
		private TextReader reader_;
		/// <summary>
		/// Counts lines from 1; each group occupies two lines, so the counter advances once for the
		/// code line and once for the value line.
		/// </summary>
		private long lineNumber_;

		/// <summary>
		/// Create a TextGroupReader based with the specified TextReader.
		/// </summary>
		/// <param name="reader"></param>
		internal TextGroupReader(TextReader reader)
			: base() {
			reader_ = reader;
			lineNumber_ = 1;
		}

		/// <summary>
		/// Reads a group from the stream.
		/// </summary>
		/// <returns>Returns a group that is read from the stream, or
		/// GroupValue.Sentinel when there are no more groups to read.</returns>
		public GroupValue ReadGroup(DxfReader reader) {
			string codeLine = reader_.ReadLine();
			if (codeLine == null)
				return GroupValue.Sentinel;
			// A code line that is not an integer throws a FormatException before any counter is
			// advanced.
			int code = int.Parse(codeLine);
			lineNumber_++;
			string line = reader_.ReadLine();
			// A code line with no following value line means the file is truncated mid-group.
			if (line == null)
				throw new DxfException("GetGroupOfMissingValue");
			object value = null;
			try {
				value = DxfGroupCodeTable.ParseGroupValue(reader, code, line);
				return new GroupValue(code, value, line);
			} catch (Exception e) {
				reader.Messages.Add(
					new DxfMessage(
						DxfStatus.InvalidGroupValueType,
						Severity.Error,
						"GroupValueParseFailure",
						lineNumber_,
						"ParseFailureDetailInLine",
						line
					)
				);
				// The error is both recorded in the reader's messages and thrown, so the caller
				// sees it twice.
				throw new ReadException(code, line, lineNumber_, e);
			}
			finally {
				// Runs on success and failure alike, so the counter moves past the value line even
				// when parsing throws.
				lineNumber_++;
			}
		}

		/// <summary>
		/// Reads a group from the stream, knowing that the next group is of a
		/// certain type.
		/// </summary>
		/// <param name="expectedGroupCode">The group code that the next group
		/// is expected to have.</param>
		/// <returns>The group read from the stream.</returns>
		public GroupValue ReadGroup(DxfReader reader, int expectedGroupCode) {
			string codeLine = reader_.ReadLine();
			if (codeLine == null)
				return GroupValue.Sentinel;
			int actualGroupCode = int.Parse(codeLine);
			lineNumber_++;
			string line = reader_.ReadLine();
			// The value is parsed as if it had the expected code, while the returned group keeps
			// the code actually found in the file.
			object value = DxfGroupCodeTable.ParseGroupValue(reader, expectedGroupCode, line);
			lineNumber_++;
			return new GroupValue(actualGroupCode, value, line);
		}

		public GroupValue ReadGroupRaw(DxfReader reader) {
			string codeLine = reader_.ReadLine();
			if (codeLine == null)
				return GroupValue.Sentinel;
			int code = int.Parse(codeLine);
			lineNumber_++;
			string line = reader_.ReadLine();
			// Uses the fallback parser and, unlike ReadGroup, adds no message on failure.
			object value = DxfGroupCodeTable.ParseGroupValueFallback(reader, code, line);
			lineNumber_++;
			return new GroupValue(code, value, line);
		}

		/// <summary>
		/// Closes the stream.
		/// </summary>
		/// <param name="close">Close should be true.</param>
		public void Close(bool close) {
			if (close) {
				if (reader_ != null) {
					reader_.Close();
				}
			}
			// The reference is released even when close is false, so the reader cannot be used
			// afterwards.
			reader_ = null;
		}

		/// <summary>
		/// Get a string that describes the position in the stream.
		/// </summary>
		public string Location {
			get {
				return
					"In Ascii DXF file at line " + lineNumber_;
			}
		}
	}
}
