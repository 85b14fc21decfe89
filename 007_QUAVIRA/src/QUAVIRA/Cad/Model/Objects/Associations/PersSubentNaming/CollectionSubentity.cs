/*
 * Subentity that adds a tag and nested child subentities to its base data. ReadFrom and WriteTo
 * stream the tag, then the child count, then for each child its registered type id followed by the
 * child's own data. All of this goes inline through the same reader or writer the parent uses.
 * Child types are resolved through the owning PersistentNamingData's TypeRegistry, and an id it
 * does not know stops reading with an exception.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Subentity holding a tag and a list of child subentities.
	/// </summary>
	internal class CollectionSubentity : SubentNamingBase {
		private uint _tag;

		public CollectionSubentity() {
		}

		public uint Tag {
			get { return _tag; }
			set { _tag = value; }
		}

		public List<SubentityBase> Children {
			get { return _children; }
			set { _children = value; }
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			CollectionSubentity clone = (CollectionSubentity)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new CollectionSubentity();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			CollectionSubentity s = (CollectionSubentity)source;
			_tag = s._tag;
			foreach (SubentityBase child in s._children) {
				// Each child goes through the clone context, so a child shared elsewhere in the
				// graph maps to a single clone.
				_children.Add((SubentityBase)cloneContext.Clone(child));
			}
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			base.ReadFrom(data, reader);
			_tag = reader.ReadCount();
			uint childCount = reader.ReadCount();
			for (uint childCounter = 0; childCounter < childCount; childCounter++) {
				uint typeId = reader.ReadCount();
				SubentityBase child = data.TypeRegistry.Create(typeId);
				if (child == null) {
					throw new Exception("Persistent Subentity Namer with type id " + typeId + " is not registered.");
				}
				child.ReadFrom(data, reader);
				_children.Add(child);
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			base.WriteTo(data, writer);
			writer.WriteCount(_tag);
			writer.WriteCount((uint)_children.Count);
			foreach (SubentityBase child in _children) {
				// GetTypeId uses the child's exact runtime type and throws if that type is not
				// registered.
				writer.WriteCount(data.TypeRegistry.GetTypeId(child));
				child.WriteTo(data, writer);
			}
		}

		private List<SubentityBase> _children = new List<SubentityBase>();
	}
}
