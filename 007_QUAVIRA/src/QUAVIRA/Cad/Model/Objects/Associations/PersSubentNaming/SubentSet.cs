/*
 * List of naming records streamed as a count followed by the records. Each record goes through the
 * adapter's ReadSubent and WriteSubent, so the adapter decides how a record is encoded; the naming
 * data argument is not used.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Represents a list of <see cref="SubentNamingRecord"/>s.
	/// </summary>
	internal class SubentSet
			: List<SubentNamingRecord>,
				IPersSubentNamingStreamer,
				IGraphCloneable {
		public SubentSet() {
		}

		public virtual IGraphCloneable Clone(CloneContext cloneContext) {
			SubentSet clone = (SubentSet)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new SubentSet();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public virtual void CopyFrom(SubentSet source, CloneContext cloneContext) {
			foreach (SubentNamingRecord record in source) {
				// Records go through the clone context, so a record shared between sets maps to
				// one clone.
				Add((SubentNamingRecord)cloneContext.Clone(record));
			}
		}

		public void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			uint recordCount = reader.ReadCount();
			for (uint recordCounter = 0; recordCounter < recordCount; recordCounter++) {
				SubentNamingRecord record = reader.ReadSubent();
				Add(record);
			}
		}

		public void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			writer.WriteCount((uint)Count);
			foreach (SubentNamingRecord record in this) {
				writer.WriteSubent(record);
			}
		}
	}
}
