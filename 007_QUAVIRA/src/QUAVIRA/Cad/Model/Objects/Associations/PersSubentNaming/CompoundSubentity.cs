/*
 * Subentity that adds a tag and two separate lists of SubentSet objects after its base data.
 * ReadSets and WriteSets stream each list as a count followed by that many sets, the first list
 * before the second. A subentity with no sets therefore still writes two zero counts after the
 * tag.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	internal class CompoundSubentity : SubentNamingBase {
		private uint _tag;

		public CompoundSubentity() {
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			CompoundSubentity clone = (CompoundSubentity)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new CompoundSubentity();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			CompoundSubentity s = (CompoundSubentity)source;
			_tag = s._tag;
			// Sets are cloned through the context into the existing lists, which are empty on a
			// fresh clone, so the clone gets its own set objects.
			foreach (SubentSet subentSet in s._firstSets) {
				_firstSets.Add((SubentSet)cloneContext.Clone(subentSet));
			}
			foreach (SubentSet subentSet in s._secondSets) {
				_secondSets.Add((SubentSet)cloneContext.Clone(subentSet));
			}
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			base.ReadFrom(data, reader);
			_tag = reader.ReadCount();
			ReadSets(data, reader, _firstSets);
			ReadSets(data, reader, _secondSets);
		}

		/// <summary>
		/// Appends to the given list; for example, a stored count of 2 yields two new SubentSet
		/// objects, each reading its own record count and records.
		/// </summary>
		private void ReadSets(PersistentNamingData data, IPersSubentDataReader reader, List<SubentSet> sets) {
			uint setCount = reader.ReadCount();
			for (uint setCounter = 0; setCounter < setCount; setCounter++) {
				SubentSet subentSet = new SubentSet();
				subentSet.ReadFrom(data, reader);
				sets.Add(subentSet);
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			base.WriteTo(data, writer);
			writer.WriteCount(_tag);
			WriteSets(data, writer, _firstSets);
			WriteSets(data, writer, _secondSets);
		}

		private void WriteSets(PersistentNamingData data, IPersSubentDataWriter writer, List<SubentSet> sets) {
			writer.WriteCount((uint)sets.Count);
			foreach (SubentSet subentSet in sets) {
				subentSet.WriteTo(data, writer);
			}
		}

		private List<SubentSet> _firstSets = new List<SubentSet>();
		private List<SubentSet> _secondSets = new List<SubentSet>();
	}
}
