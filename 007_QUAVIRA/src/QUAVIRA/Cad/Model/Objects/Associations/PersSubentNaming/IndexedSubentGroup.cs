/*
 * Group list that stores one extra count value per set, streamed after the closed flag and the
 * sets handled by SubentGroupList.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// A <see cref="SubentGroupList"/> with one index per set.
	/// </summary>
	internal class IndexedSubentGroup : SubentGroupList {
		public IndexedSubentGroup() {
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			IndexedSubentGroup clone = (IndexedSubentGroup)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new IndexedSubentGroup();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentGroupList source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			IndexedSubentGroup s = (IndexedSubentGroup)source;
			foreach (uint index in s._indices) {
				_indices.Add(index);
			}
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			base.ReadFrom(data, reader);
			// Clearing first and reading exactly Count values keeps one index per set; for 3 sets,
			// 3 values follow the last set.
			_indices.Clear();
			int count = Count;
			for (int i = 0; i < count; i++) {
				_indices.Add(reader.ReadCount());
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			base.WriteTo(data, writer);
			// Writes exactly one value per set, so _indices must hold at least Count entries or
			// the indexer throws.
			int count = Count;
			for (int i = 0; i < count; i++) {
				writer.WriteCount(_indices[i]);
			}
		}

		private List<uint> _indices = new List<uint>();
	}
}
