/*
 * Maps subentity classes to numeric type ids and creates instances from those ids. Register gives
 * each new type the next id and stores a factory for it. GetTypeId and GetIdOfType look ids up for
 * writing, and Create builds empty objects for reading. The naming streams store these ids, so the
 * registration order in RegisterDefaults fixes their meaning; ReadFrom only consumes a stored
 * table and leaves the mapping unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Objects.Associations;
using QUAVIRA.Collections;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Internal class managing the coupling between subentity naming classes 
	/// and their index.
	/// </summary>
	internal class SubentTypeRegistry : IGraphCloneable {
		public SubentTypeRegistry() {
		}

		public void Clear() {
			_type2Index.Clear();
			_persSubentNamers.Clear();
		}

		public void Register<T>() where T : SubentityBase, new() {
			Type type = typeof(T);
			// A type already present keeps its id and is not registered again.
			if (!_type2Index.ContainsKey(type)) {
				// Ids are 1-based and follow registration order: after three registrations the
				// next type gets 4, and 0 is never assigned.
				uint index = (uint)(_type2Index.Count + 1);
				_type2Index[type] = index;

				_persSubentNamers[index] = new TypeFactoryEntry(type, delegate() { return new T(); });
			}
		}

		public uint GetTypeId(SubentityBase prototype) {
			if (prototype == null) {
				throw new NullReferenceException();
			}

			// Lookup uses the exact runtime type, so a subclass of a registered type fails unless
			// it is registered itself.
			return GetIdOfType(prototype.GetType());
		}

		public uint GetIdOfType(Type persSubentNamerType) {
			uint index;
			if (!_type2Index.TryGetValue(persSubentNamerType, out index)) {
				throw new Exception("Persistent Subentity Namer of type " + persSubentNamerType + " is not registered.");
			}
			return index;
		}

		/// <summary>
		/// Returns null rather than throwing for an unknown id; callers turn that into an
		/// exception.
		/// </summary>
		public SubentityBase Create(uint index) {
			SubentityBase result = null;

			TypeFactoryEntry persSubentNamerInfo;
			if (_persSubentNamers.TryGetValue(index, out persSubentNamerInfo)) {
				result = persSubentNamerInfo.Factory();
			}

			return result;
		}

		public virtual IGraphCloneable Clone(CloneContext cloneContext) {
			SubentTypeRegistry clone = (SubentTypeRegistry)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new SubentTypeRegistry();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public virtual void CopyFrom(SubentTypeRegistry source, CloneContext cloneContext) {
			foreach (KeyValuePair<Type, uint> kvp in source._type2Index) {
				_type2Index.Add(kvp.Key, kvp.Value);
			}
			foreach (KeyValuePair<uint, TypeFactoryEntry> kvp in source._persSubentNamers) {
				// Factory entries are added by reference, so the source and the clone share them.
				_persSubentNamers.Add(kvp.Key, kvp.Value);
			}
		}

		internal class TypeFactoryEntry {
			private Type _persSubentNamerType;
			private Func<SubentityBase> _construct;

			public TypeFactoryEntry(Type type, Func<SubentityBase> construct) {
				_persSubentNamerType = type;
				_construct = construct;
			}

			public Type EntryType {
				get { return _persSubentNamerType; }
			}

			internal Func<SubentityBase> Factory {
				get { return _construct; }
			}
		}

		/// <summary>
		/// Registers all the built-in subentity types.
		/// </summary>
		public void RegisterDefaults() {
			// Clearing first resets the counter, so PlainSubentity gets 1, TypedSubentity 2, and
			// so on up to SubentNodeGroup at 11; inserting or reordering a line changes the ids
			// that streams carry.
			Clear();

			Register<PlainSubentity>();
			Register<TypedSubentity>();
			Register<SubentNameWrapper>();
			Register<CompositeSubentity>();
			Register<CompositeSubentName>();
			Register<CollectionSubentity>();
			Register<SubentNameFlags>();
			Register<SubentNameTable>();
			Register<CompoundSubentity>();
			Register<SubentNameGroups>();
			Register<SubentNodeGroup>();
		}

		/// <summary>
		/// Reads the stored type table, whose contents are skipped.
		/// </summary>
		internal void ReadFrom(IPersSubentDataReader reader) {
			uint typeCount = reader.ReadCount();
			for (uint typeCounter = 0; typeCounter < typeCount; typeCounter++) {
				reader.ReadCount();
				ReadString(reader);
			}
		}

		private string ReadString(IPersSubentDataReader reader) {
			// A string is stored as a length count followed by one count per character, each cast
			// to char.
			uint length = reader.ReadCount();
			StringBuilder stringBuilder = new StringBuilder();
			for (uint i = 0; i < length; i++) {
				stringBuilder.Append((char)reader.ReadCount());
			}
			return stringBuilder.ToString();
		}

		private Dictionary<Type, uint> _type2Index = new Dictionary<Type, uint>();
		private Dictionary<uint, TypeFactoryEntry> _persSubentNamers = new Dictionary<uint, TypeFactoryEntry>();
	}
}
