/*
 * Buffers one subentity's data as three separate lists in a NamingDataSet: ids, counts and
 * doubles. Writes append to the matching list, and reads walk each list with its own cursor, so
 * only the order within each kind is kept, not the interleaving. ReadFrom and WriteTo move the
 * whole buffer to or from the file stream in one block.
 */
namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Buffers ids, counts and doubles of a subentity in a <see cref="NamingDataSet"/>.
	/// </summary>
	internal class NamingBufferStream : IPersSubentDataReader, IPersSubentDataWriter {
		private int _countPosition;
		private int _idPosition;
		private int _doublePosition;

		public NamingBufferStream() {
		}

		public uint ReadCount() {
			// Cursors start at 0 and are never reset; reading past the end of a list throws from
			// the List indexer.
			return _dataSet.Indices[_countPosition++];
		}

		public uint ReadId() {
			return _dataSet.Ids[_idPosition++];
		}

		public double ReadDouble() {
			return _dataSet.Values[_doublePosition++];
		}

		public SubentNamingRecord ReadSubent() {
			SubentNamingRecord result = new SubentNamingRecord();
			result.ReadRecord(this);
			return result;
		}

		public void WriteCount(uint n) {
			_dataSet.Indices.Add(n);
		}

		public void WriteId(uint n) {
			_dataSet.Ids.Add(n);
		}

		public void WriteDouble(double value) {
			_dataSet.Values.Add(value);
		}

		public void WriteSubent(SubentNamingRecord record) {
			record.WriteRecord(this);
		}

		public void ReadFrom(IPersSubentDataReader reader, uint version) {
			_dataSet.ReadFrom(reader, version);
		}

		public void WriteTo(IPersSubentDataWriter writer, uint version) {
			_dataSet.WriteTo(writer, version);
		}

		private NamingDataSet _dataSet = new NamingDataSet();
	}
}
