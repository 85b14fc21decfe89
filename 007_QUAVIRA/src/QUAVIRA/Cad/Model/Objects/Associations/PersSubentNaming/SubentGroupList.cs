/*
 * List of SubentSet objects with a closed flag, streamed as the flag as a 0 or 1 count, then the
 * number of sets, then each set. Derived classes such as IndexedSubentGroup call these methods
 * first and add their own data after them.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Represents a list of <see cref="SubentSet"/>s.
	/// </summary>
	internal class SubentGroupList
			: List<SubentSet>,
				IPersSubentNamingStreamer,
				IGraphCloneable {
		private bool _isClosed;

		public SubentGroupList() {
		}

		public bool IsClosed {
			get { return _isClosed; }
			set { _isClosed = value; }
		}

		public virtual IGraphCloneable Clone(CloneContext cloneContext) {
			SubentGroupList clone = (SubentGroupList)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new SubentGroupList();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public virtual void CopyFrom(SubentGroupList source, CloneContext cloneContext) {
			SubentGroupList s = source;
			foreach (SubentSet subentSet in s) {
				// Sets are added to the existing list, which is empty in a fresh clone; copying
				// into a filled list appends.
				Add((SubentSet)cloneContext.Clone(subentSet));
			}
			_isClosed = s._isClosed;
		}

		public virtual void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			// Any nonzero value reads as closed, while writing always uses 1, so a stored 5 comes
			// back as 1 on rewrite.
			_isClosed = reader.ReadCount() != 0;
			uint setCount = reader.ReadCount();
			for (uint setCounter = 0; setCounter < setCount; setCounter++) {
				SubentSet subentSet = new SubentSet();
				subentSet.ReadFrom(data, reader);
				Add(subentSet);
			}
		}

		public virtual void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			writer.WriteCount((uint)(_isClosed ? 1 : 0));
			writer.WriteCount((uint)Count);
			foreach (SubentSet subentSet in this) {
				subentSet.WriteTo(data, writer);
			}
		}
	}
}
