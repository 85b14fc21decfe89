/*
 * Naming record of one kind value and two index values, streamed as one id followed by two counts.
 * ReadFrom and WriteTo from the streamer interface produce the same layout as ReadRecord and
 * WriteRecord, which the reader and writer adapters call. None of these methods uses the naming
 * data.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Represents a subentity naming record of a kind and two indices.
	/// </summary>
	internal class SubentNamingRecord : IPersSubentNamingStreamer, IGraphCloneable {
		private uint _kind;
		private uint _primaryIndex;
		private uint _secondaryIndex;

		public SubentNamingRecord() {
		}

		public uint Kind {
			get { return _kind; }
			set { _kind = value; }
		}

		public uint PrimaryIndex {
			get { return _primaryIndex; }
			set { _primaryIndex = value; }
		}

		public uint SecondaryIndex {
			get { return _secondaryIndex; }
			set { _secondaryIndex = value; }
		}

		public virtual IGraphCloneable Clone(CloneContext cloneContext) {
			SubentNamingRecord clone = (SubentNamingRecord)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new SubentNamingRecord();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public virtual void CopyFrom(SubentNamingRecord source, CloneContext cloneContext) {
			SubentNamingRecord s = source;
			_kind = s._kind;
			_primaryIndex = s._primaryIndex;
			_secondaryIndex = s._secondaryIndex;
		}

		public void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			// The kind goes through the id channel and the indices through the count channel;
			// inside a NamingBufferStream, kind 5 with indices 2 and 0 lands in Ids as 5 and in
			// Indices as 2, 0.
			_kind = reader.ReadId();
			_primaryIndex = reader.ReadCount();
			_secondaryIndex = reader.ReadCount();
		}

		public void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			writer.WriteId(_kind);
			writer.WriteCount(_primaryIndex);
			writer.WriteCount(_secondaryIndex);
		}

		/// <summary>
		/// Reads the record.
		/// </summary>
		/// <param name="reader"></param>
		public void ReadRecord(IPersSubentDataReader reader) {
			// Keep this order in step with ReadFrom and WriteRecord, since all four methods
			// describe one layout.
			_kind = reader.ReadId();
			_primaryIndex = reader.ReadCount();
			_secondaryIndex = reader.ReadCount();
		}

		/// <summary>
		/// Writes the record.
		/// </summary>
		/// <param name="writer"></param>
		public void WriteRecord(IPersSubentDataWriter writer) {
			writer.WriteId(_kind);
			writer.WriteCount(_primaryIndex);
			writer.WriteCount(_secondaryIndex);
		}
	}
}
