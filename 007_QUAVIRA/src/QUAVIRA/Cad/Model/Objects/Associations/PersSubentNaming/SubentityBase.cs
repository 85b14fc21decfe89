/*
 * Base of the subentity types: it streams an id and, from version 3 on, two further values, and
 * derived classes extend this by calling the base methods first. The id uses the id channel and
 * the two values use the count channel, which keeps them in separate lists inside a
 * NamingBufferStream.
 */
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;
using QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Base class of the subentities held by <see cref="PersistentNamingData"/>.
	/// Subentities are ordered by <see cref="Id"/>.
	/// </summary>
	internal abstract class SubentityBase : IPersSubentNamingStreamer, IComparable<SubentityBase>, IGraphCloneable {
		private PersistentNamingData _owner;
		private uint _id;
		private uint _firstValue;
		private uint _secondValue;

		protected SubentityBase() {
		}

		public abstract IGraphCloneable Clone(CloneContext cloneContext);

		public uint Id {
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets/sets the first value, stored from version 3 onwards.
		/// </summary>
		public uint FirstValue {
			get { return _firstValue; }
			set { _firstValue = value; }
		}

		/// <summary>
		/// Gets/sets the second value, stored from version 3 onwards.
		/// </summary>
		public uint SecondValue {
			get { return _secondValue; }
			set { _secondValue = value; }
		}

		internal PersistentNamingData Owner {
			get { return _owner; }
			set { _owner = value; }
		}

		public virtual void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			SubentityBase s = source;
			// The owner is cloned through the context, so cloning a subentity also clones its
			// PersistentNamingData unless the context already holds that clone.
			this._owner = (PersistentNamingData)cloneContext.Clone(s._owner);
			this._id = s._id;
			this._firstValue = s._firstValue;
			this._secondValue = s._secondValue;
		}

		public virtual void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			_id = reader.ReadId();
			// The data's version decides this, so it must be set before ReadFrom is called.
			if (data.Version >= 3) {
				_firstValue = reader.ReadCount();
				_secondValue = reader.ReadCount();
			}
		}

		public virtual void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			writer.WriteId(_id);
			if (data.Version >= 3) {
				writer.WriteCount(_firstValue);
				writer.WriteCount(_secondValue);
			}
		}

		public int CompareTo(SubentityBase other) {
			if (_id < other._id) {
				return -1;
			}
			if (_id > other._id) {
				return 1;
			}
			// Equal ids fall through to an identity check and then to a hash code comparison, so
			// distinct objects with the same id still get an order; if their hash codes also
			// match, they compare as 0.
			if (ReferenceEquals(this, other)) {
				return 0;
			}
			int hashCode = GetHashCode();
			int otherHashCode = other.GetHashCode();
			return QUAVIRA.Math.MathUtil.Compare(hashCode, otherHashCode);
		}
	}
}
