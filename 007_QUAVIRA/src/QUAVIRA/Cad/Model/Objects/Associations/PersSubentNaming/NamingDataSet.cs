/*
 * Holds the three value lists behind a NamingBufferStream and streams them as counted blocks.
 * ReadFrom appends ids, then counts, then, from version 3 on, doubles, each block preceded by its
 * length. WriteTo emits the same layout, so both sides must be given the same version. Cloning
 * copies the plain values into the clone's own lists.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Represents a store for the ids, counts and doubles of a subentity.
	/// </summary>
	internal class NamingDataSet : IGraphCloneable {
		public NamingDataSet() {
		}

		public List<uint> Ids {
			get { return _ids; }
			set { _ids = value; }
		}

		public List<uint> Indices {
			get { return _indices; }
			set { _indices = value; }
		}

		public List<double> Values {
			get { return _values; }
			set { _values = value; }
		}

		public virtual IGraphCloneable Clone(CloneContext cloneContext) {
			NamingDataSet clone = (NamingDataSet)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new NamingDataSet();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public virtual void CopyFrom(NamingDataSet source, CloneContext cloneContext) {
			NamingDataSet s = source;
			foreach (uint id in s._ids) {
				_ids.Add(id);
			}
			foreach (uint index in s._indices) {
				_indices.Add(index);
			}
			foreach (double value in s._values) {
				_values.Add(value);
			}
		}

		/// <summary>
		/// Reads contents from the file.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="version"></param>
		internal void ReadFrom(IPersSubentDataReader reader, uint version) {
			// Nothing is cleared first, so reading into a set that already holds data appends
			// after it.
			uint idCount = reader.ReadCount();
			for (uint idCounter = 0; idCounter < idCount; idCounter++) {
				_ids.Add(reader.ReadId());
			}

			uint indexCount = reader.ReadCount();
			for (uint indexCounter = 0; indexCounter < indexCount; indexCounter++) {
				_indices.Add(reader.ReadCount());
			}

			// Before version 3 the stream has no double block at all, not even a zero count, and
			// Values stays as it was.
			if (version >= 3) {
				uint valueCount = reader.ReadCount();
				for (uint valueCounter = 0; valueCounter < valueCount; valueCounter++) {
					_values.Add(reader.ReadDouble());
				}
			}
		}

		/// <summary>
		/// Writes contents to a file.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="version"></param>
		internal void WriteTo(IPersSubentDataWriter writer, uint version) {
			// Example at version 3 with Ids [7], Indices [1, 2] and no values: the output is 1, 7,
			// 2, 1, 2, 0, with the id going through WriteId and the rest through WriteCount.
			writer.WriteCount((uint)_ids.Count);
			foreach (uint id in this._ids) {
				writer.WriteId(id);
			}

			writer.WriteCount((uint)_indices.Count);
			foreach (uint index in this._indices) {
				writer.WriteCount(index);
			}

			if (version >= 3) {
				writer.WriteCount((uint)_values.Count);
				foreach (double value in this._values) {
					writer.WriteDouble(value);
				}
			}
		}

		private List<uint> _ids = new List<uint>();
		private List<uint> _indices = new List<uint>();
		private List<double> _values = new List<double>();
	}
}
