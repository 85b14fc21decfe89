/*
 * Adapts subentity naming streams to the DWG and DXF formats. The DWG classes map counts and ids
 * to bit longs and doubles to bit doubles. The DXF classes map counts and ids to group code 90 and
 * doubles to group code 40. Counts and ids share one encoding in each format, so only the call
 * order of the naming classes tells them apart. Each ReadSubent and WriteSubent hands itself to
 * SubentNamingRecord, which streams one id and two counts through the same adapter.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects.Associations {
	internal class DwgSubentNamingReader : IPersSubentDataReader {
		private DwgEntityReader _entityReader;
		private DwgBitReader _bitReader;

		public DwgSubentNamingReader(DwgEntityReader entityReader) {
			_entityReader = entityReader;
			// The bit stream is captured once here, so each later read continues from whatever
			// position the entity reader's stream has at the time of the call.
			_bitReader = entityReader.CurrentStream;
		}

		public uint ReadCount() {
			// The signed bit long is cast to uint without a check, so -1 reads as 4294967295; the
			// writer's int cast turns that value back into the same bits.
			return (uint)_bitReader.ReadBitLong();
		}

		public uint ReadId() {
			return (uint)_bitReader.ReadBitLong();
		}

		public double ReadDouble() {
			return _bitReader.ReadBitDouble();
		}

		public SubentNamingRecord ReadSubent() {
			SubentNamingRecord result = new SubentNamingRecord();
			result.ReadRecord(this);
			return result;
		}
	}

	internal class DwgSubentNamingWriter : IPersSubentDataWriter {
		private DwgEntityWriter _entityWriter;
		private DwgBitWriter _bitWriter;

		public DwgSubentNamingWriter(DwgEntityWriter entityWriter) {
			_entityWriter = entityWriter;
			_bitWriter = entityWriter.RecordWriter;
		}

		public void WriteCount(uint n) {
			_bitWriter.WriteBitLong((int)n);
		}

		public void WriteId(uint n) {
			_bitWriter.WriteBitLong((int)n);
		}

		public void WriteDouble(double value) {
			_bitWriter.WriteBitDouble(value);
		}

		public void WriteSubent(SubentNamingRecord record) {
			record.WriteRecord(this);
		}
	}

	internal class DxfSubentNamingReader : IPersSubentDataReader {
		private DxfReader _dxfReader;

		public DxfSubentNamingReader(DxfReader dxfReader) {
			_dxfReader = dxfReader;
		}

		public uint ReadCount() {
			return (uint)_dxfReader.ReadInt(90);
		}

		public uint ReadId() {
			return (uint)_dxfReader.ReadInt(90);
		}

		public double ReadDouble() {
			return _dxfReader.ReadDouble(40);
		}

		public SubentNamingRecord ReadSubent() {
			SubentNamingRecord result = new SubentNamingRecord();
			result.ReadRecord(this);
			return result;
		}
	}

	internal class DxfSubentNamingWriter : IPersSubentDataWriter {
		private DxfWriter _dxfWriter;

		public DxfSubentNamingWriter(DxfWriter dxfWriter) {
			_dxfWriter = dxfWriter;
		}

		public void WriteCount(uint n) {
			_dxfWriter.WriteValue(90, (int)n);
		}

		public void WriteId(uint n) {
			_dxfWriter.WriteValue(90, (int)n);
		}

		public void WriteDouble(double value) {
			_dxfWriter.WriteValue(40, value);
		}

		public void WriteSubent(SubentNamingRecord record) {
			record.WriteRecord(this);
		}
	}
}
