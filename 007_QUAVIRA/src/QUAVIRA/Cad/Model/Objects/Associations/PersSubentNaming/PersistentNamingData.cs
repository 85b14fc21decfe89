/*
 * Top-level container for persistent subentity naming. The stream holds the version, a type-table
 * flag, options, an optional type table, attributes, a counted list of subentities and a counted
 * list of indices. Each subentity is stored as its registered type id, a zero, and its data packed
 * by a NamingBufferStream, so subentity classes read from that buffer rather than from the file
 * stream. The version controls both the buffer layout and the extra SubentityBase fields.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Holds the persistent subentity naming data: version, options, attributes,
	/// the subentities and their indices.
	/// </summary>
	internal class PersistentNamingData : IGraphCloneable {
		private uint _version;
		private uint _options;
		private uint _attributes;
		private List<SubentityBase> _subents = new List<SubentityBase>();
		private List<uint> _indices = new List<uint>();
		private SubentTypeRegistry _typeRegistry = new SubentTypeRegistry();

		public PersistentNamingData() {
			// Every instance starts with the default type numbering, which ReadFrom uses to
			// resolve type ids whether or not the stream carries a type table.
			_typeRegistry.RegisterDefaults();
		}

		public uint Version {
			get { return _version; }
			set { _version = value; }
		}

		public uint Options {
			get { return _options; }
			set { _options = value; }
		}

		public uint Attributes {
			get { return _attributes; }
			set { _attributes = value; }
		}

		public List<SubentityBase> Subents {
			get { return _subents; }
			set { _subents = value; }
		}

		public List<uint> Indices {
			get { return _indices; }
			set { _indices = value; }
		}

		internal SubentTypeRegistry TypeRegistry {
			get { return _typeRegistry; }
			set { _typeRegistry = value; }
		}

		public virtual IGraphCloneable Clone(CloneContext cloneContext) {
			PersistentNamingData clone = (PersistentNamingData)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new PersistentNamingData();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public virtual void CopyFrom(PersistentNamingData source, CloneContext cloneContext) {
			PersistentNamingData s = source;
			_version = s._version;
			_options = s._options;
			_attributes = s._attributes;
			foreach (SubentityBase subent in s._subents) {
				_subents.Add((SubentityBase)cloneContext.Clone(subent));
			}
			foreach (uint index in s._indices) {
				_indices.Add(index);
			}
			// The registry is cloned too, replacing the default one the constructor created.
			_typeRegistry = (SubentTypeRegistry)cloneContext.Clone(s._typeRegistry);
		}

		internal void ReadFrom(IPersSubentDataReader reader, HandledObjectBuilder builder) {
			_version = reader.ReadCount();
			bool hasTypeTable = reader.ReadCount() != 0;
			_options = reader.ReadCount();
			// The table contents are skipped, so stored ids are still matched against the default
			// numbering.
			if (hasTypeTable) {
				_typeRegistry.ReadFrom(reader);
			}
			_attributes = reader.ReadCount();
			uint subentCount = reader.ReadCount();
			for (uint subentCounter = 0; subentCounter < subentCount; subentCounter++) {
				SubentityBase subent = ReadSubent(reader);
				_subents.Add(subent);
			}
			uint indexCount = reader.ReadCount();
			for (uint indexCounter = 0; indexCounter < indexCount; indexCounter++) {
				_indices.Add(reader.ReadCount());
			}
		}

		internal SubentityBase ReadSubent(IPersSubentDataReader reader) {
			uint typeId = reader.ReadCount();
			// This value is read and discarded; WriteSubent writes 0 in its place.
			reader.ReadCount();
			SubentityBase subent = _typeRegistry.Create(typeId);
			if (subent == null) {
				throw new Exception("Persistent Subentity Namer with type id " + typeId + " is not registered.");
			}
			NamingBufferStream stream = new NamingBufferStream();
			// The whole packed block is read before the subentity sees any of it, and _version
			// must already be set because it decides whether the double block is present.
			stream.ReadFrom(reader, _version);
			subent.ReadFrom(this, stream);
			return subent;
		}

		internal void WriteTo(IPersSubentDataWriter writer) {
			writer.WriteCount(_version);
			// Written as 0, so a written stream never carries a type table and reading goes
			// straight from options to attributes.
			writer.WriteCount(0);
			writer.WriteCount(_options);
			writer.WriteCount(_attributes);
			writer.WriteCount((uint)_subents.Count);
			foreach (SubentityBase subent in _subents) {
				WriteSubent(writer, subent);
			}
			writer.WriteCount((uint)_indices.Count);
			foreach (uint index in _indices) {
				writer.WriteCount(index);
			}
		}

		internal void WriteSubent(IPersSubentDataWriter writer, SubentityBase subent) {
			writer.WriteCount(_typeRegistry.GetTypeId(subent));
			writer.WriteCount(0);
			// Example at version 3: a PlainSubentity with Id 7, FirstValue 1 and SecondValue 2 is
			// written as 1, 0, 1, 7, 2, 1, 2, 0.
			NamingBufferStream stream = new NamingBufferStream();
			subent.WriteTo(this, stream);
			stream.WriteTo(writer, _version);
		}
	}
}
