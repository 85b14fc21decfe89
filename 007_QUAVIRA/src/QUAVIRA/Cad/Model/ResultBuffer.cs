/*
 * A chain of result buffers, each holding a result type code and a value, linked through the next
 * buffer. The result type decides how the value is encoded. It is mapped through the group code
 * table to a value type, and any negative code counts as none. That value type selects the binary
 * branch in ReadDwgValue and WriteDwgValue and the text branch in ReadDxfValue and WriteDxfValue.
 * Cloning registers the new copy with the clone context before copying fields, and then copies the
 * following buffer and any cloneable value through that same context. Handle and pointer values
 * read from binary input are set later, by callbacks that the reader calls once the reference is
 * resolved.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The result buffer gives information about extended data or custom objects.
    /// </summary>
	public class ResultBuffer : IGraphCloneable
    {
		/// <summary>
		/// Links to the following buffer in the chain. CopyFrom passes it through the clone
		/// context, so a copy points at the context's copy of the following buffer.
		/// </summary>
		private ResultBuffer next;
		/// <summary>
		/// Group code whose mapped value type picks the encoding branch in every read and write
		/// method; negative values map to None.
		/// </summary>
		private short resultType;
		/// <summary>
		/// Boxed value whose runtime type must match the cast in WriteDwgValue; for example an
		/// Int32 result type needs a boxed int, because unboxing a boxed short with (int) throws
		/// InvalidCastException.
		/// </summary>
		private object value;

        /// <summary>
        /// Creates an empty instance.
        /// </summary>
        public ResultBuffer()
		{ }

        /// <summary>
        /// Creates an instance with the given values.
        /// </summary>
		/// <param name="resultType">The result type.</param>
		/// <param name="value">The value.</param>
		public ResultBuffer(short resultType, object value)
		{
			this.resultType = resultType;
			this.value = value;
		}

		/// <summary>
		/// Gets or sets the next result buffer.
        /// </summary>
		public ResultBuffer Next
		{
			get { return next; }
			set { next = value; }
		}

        /// <summary>
        /// Gets or sets the result type of this instance.
        /// </summary>
		public short ResultType
		{
			get { return resultType; }
			set { resultType = value; }
		}

        /// <summary>
        /// Gets or sets the value described by this result buffer.
        /// </summary>
		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

        /// <summary>
        /// Performs a graph clone, given the context, and returns a copy of
        /// this instance.
        /// </summary>
        /// <param name="cloneContext">The clone context.</param>
        /// <returns>The clone.</returns>
        public virtual IGraphCloneable Clone(CloneContext cloneContext)
        {
            // Looking up an existing clone first makes a buffer reached twice in one clone
            // operation map to a single copy.
            ResultBuffer clone = (ResultBuffer)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new ResultBuffer();
                // The copy is registered before its fields are filled, so if the chain leads back
                // to this buffer, the nested clone finds this copy instead of starting another
                // one.
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }

        /// <summary>
        /// Copies information from the given instance to this instance. This
        /// includes values from base clasess. This should be usable by base
        /// classes from their derived classes.
        /// </summary>
        /// <param name="from">The instance to copy from.</param>
        /// <param name="cloneContext">The clone context.</param>
        public virtual void CopyFrom(ResultBuffer from, CloneContext cloneContext)
        {
            ResultBuffer fromTyped = from;
            next = (ResultBuffer)cloneContext.Clone(fromTyped.next);
            resultType = fromTyped.resultType;
            // Values that support graph cloning are copied through the context; anything else,
            // such as strings, numbers or points, is assigned as it is.
            IGraphCloneable valueClone = fromTyped.value as IGraphCloneable;
            if (valueClone != null)
                value = cloneContext.Clone(valueClone);
            else
                value = fromTyped.value;
        }

        /// <summary>
        /// Gets the value as a string.
        /// </summary>
        /// <returns>A string representation of the value, or a default text if
        /// there's no value.</returns>
        public override string ToString()
        {
            // A null value yields a looked-up default text rather than an empty string.
            if (value != null)
                return value.ToString();
            else
                return StringLookup.GetString(14314);
        }

        internal void ReadDwgValue(DwgEntityReader dr)
        {
            DwgBitReader br = dr.CurrentStream;
            // The result type is read before the value because it decides how the value bits are
            // decoded; this order must match WriteDwgValue.
            resultType = br.ReadBitShort();
            GroupValueType groupValueType = ResultTypeGroupValueType;
            switch (groupValueType)
            {
                case GroupValueType.None:
                    value = null;
                    break;
                case GroupValueType.Bool:
                    value = br.ReadBit();
                    break;
                case GroupValueType.Handle:
                    throw new System.NotImplementedException();
                case GroupValueType.HandleAsString:
                    // The handle comes as text and the referenced object may not be read yet, so
                    // resolution is deferred and SetResultBufferValue fills in the value later.
                    string handle = br.ReadString();
                    dr.Context.AddReferenceResolution(
                        DxfHandledObject.Parse(handle),
                        SetResultBufferValue
                    );
                    break;
                case GroupValueType.Point3D:
                    value = br.ReadRawPoint3D();
                    break;
                case GroupValueType.Double:
                    value = br.ReadRawDouble();
                    break;
                case GroupValueType.Byte:
                    value = br.ReadRawByte();
                    break;
                case GroupValueType.ByteArray:
                    throw new System.NotImplementedException();
                // Both 16-bit kinds are read as a signed bit short, so an unsigned 40000 that was
                // written wrapped as -25536 comes back as -25536.
                case GroupValueType.Int16:
                case GroupValueType.UInt16:
                    value = br.ReadBitShort();
                    break;
                case GroupValueType.Int32:
                    value = br.ReadBitLong();
                    break;
                case GroupValueType.Int64:
                    value = br.ReadInt64();
                    break;
                case GroupValueType.ObjectId:
                    throw new System.NotImplementedException();
                case GroupValueType.HardPointer:
                case GroupValueType.HardOwner:
                case GroupValueType.SoftOwner:
                case GroupValueType.SoftPointer:
                    // All four reference kinds go through the reader's object reference handling,
                    // which later sets the value through SetPointerValue.
                    dr.ReadObjectReference(SetPointerValue);
                    break;
                case GroupValueType.String:
                    value = br.ReadString();
                    break;
                case GroupValueType.EmptyToBeDiscarded:
                    // Nothing is read for this kind; the check only fails if the buffer already
                    // held a value before reading.
                    CheckValueNotSpecified(value);
                    break;
                default:
                    throw new Exception("Unhandled group value type " + groupValueType.ToString() + " in result buffer (result type " + resultType.ToString() + ").");
            }
        }

        internal void WriteDwgValue(DwgEntityWriter dw)
        {
            DwgBitWriter bw = dw.RecordWriter;
            // The result type goes first so a reader can pick the matching value branch.
            bw.WriteBitShort(resultType);
            GroupValueType groupValueType = ResultTypeGroupValueType;
            switch (groupValueType)
            {
                case GroupValueType.Bool:
                    CheckValueSpecified(value);
                    bw.WriteBit((bool)value);
                    break;
                case GroupValueType.Handle:
                    throw new System.NotImplementedException();
                case GroupValueType.HandleAsString:
                    // A missing referenced object is written as an empty handle string; otherwise
                    // the value must be a DxfHandledObject or the cast throws.
                    string handle = value == null ? string.Empty : ((DxfHandledObject)value).HandleString;
                    bw.WriteString(handle);
                    break;
                case GroupValueType.Point3D:
                    CheckValueSpecified(value);
                    var p = (Point3D)value;
                    bw.WriteRawPoint3D(p);
                    break;
                case GroupValueType.Double:
                    CheckValueSpecified(value);
                    bw.WriteRawDouble((double)value);
                    break;
                case GroupValueType.Byte:
                    CheckValueSpecified(value);
                    bw.WriteByte((byte)value);
                    break;
                case GroupValueType.ByteArray:
                    CheckValueSpecified(value);
                    throw new System.NotImplementedException();
                case GroupValueType.Int16:
                case GroupValueType.UInt16:
                    CheckValueSpecified(value);
                    // A UInt16 value above 32767 wraps into the short; an Int16 value must fit.
                    bw.WriteBitShort(groupValueType == GroupValueType.UInt16 ? unchecked((short)Convert.ToInt32(value)) : Convert.ToInt16(value));
                    break;
                case GroupValueType.Int32:
                    CheckValueSpecified(value);
                    // These unboxing casts need the exact boxed type, unlike the Convert calls
                    // used for the 16-bit kinds.
                    bw.WriteBitLong((int)value);
                    break;
                case GroupValueType.Int64:
                    CheckValueSpecified(value);
                    bw.WriteBitLongLong((long)value);
                    break;
                case GroupValueType.ObjectId:
                    throw new System.NotImplementedException();
                case GroupValueType.SoftPointer:
                    // The reference kinds have no null check; casting null to a reference type
                    // succeeds, so null goes to the writer unchanged.
                    bw.WriteSoftPointerReference((DxfHandledObject)value);
                    break;
                case GroupValueType.HardPointer:
                    bw.WriteHardPointerReference((DxfHandledObject)value);
                    break;
                case GroupValueType.SoftOwner:
                    bw.WriteSoftOwnershipReference((DxfHandledObject)value);
                    break;
                case GroupValueType.HardOwner:
                    bw.WriteHardOwnershipReference((DxfHandledObject)value);
                    break;
                case GroupValueType.String:
                    CheckValueSpecified(value);
                    bw.WriteString((string)value);
                    break;
                case GroupValueType.EmptyToBeDiscarded:
                    CheckValueNotSpecified(value);
                    break;
                default:
                    throw new Exception("Unhandled group value type " + groupValueType.ToString() + " in result buffer (result type " + resultType.ToString() + ").");
                // None writes only the result type; placing this case after default has no effect
                // on which branch is chosen.
                case GroupValueType.None:
                    break;
            }
        }

        internal virtual void ReadDxfValue(DxfReader dxfReader)
        {
            // The next token's group code becomes the result type, so the reader must be
            // positioned just before it.
            dxfReader.AdvanceToken();
            resultType = (short)dxfReader.CurrentToken.GroupCode;
            GroupValueType groupValueType = ResultTypeGroupValueType;
            switch (groupValueType)
            {
                case GroupValueType.None:
                    value = null;
                    break;
                case GroupValueType.Point3D:
                    // X comes from the current token, and Y and Z are read from the codes 10 and
                    // 20 above the result type; for result type 10 that means codes 20 and 30.
                    var p = new Point3D(
                        (double)dxfReader.CurrentToken.Value,
                        dxfReader.ReadDouble((short)(resultType + 10)),
                        dxfReader.ReadDouble((short)(resultType + 20)));
                    value = p;
                    break;
                default:
                    // Other kinds keep the token value as the reader parsed it, with no conversion
                    // to the mapped value type.
                    value = dxfReader.CurrentToken.Value;
                    break;
            }
        }

        internal void WriteDxfValue(DxfWriter dxfWriter)
        {
            GroupValueType groupValueType = ResultTypeGroupValueType;
            switch (groupValueType)
            {
                case GroupValueType.None:
                    // This goes to the virtual WriteDxfNone, which throws here, so writing a None
                    // buffer to text needs a derived class that overrides it.
                    WriteDxfNone(dxfWriter);
                    break;
                case GroupValueType.Point3D:
                    dxfWriter.WritePoint3D(resultType, (Point3D)this.value);
                    break;
                default:
                    dxfWriter.WriteValue(resultType, this.value);
                    break;
            }
        }

        GroupValueType ResultTypeGroupValueType
        {
            get
            {
                // Negative result types skip the table lookup.
                if (resultType >= 0)
                    return DxfGroupCodeTable.GetValueType(resultType);
                return GroupValueType.None;
            }
        }

        /// <summary>
        /// Hook for derived buffers that must emit something for a None result type; this base
        /// version does not support it.
        /// </summary>
        internal virtual void WriteDxfNone(DxfWriter dxfWriter)
        {
            throw new NotImplementedException();
        }

        void CheckValueNotSpecified(object v)
        {
            // Used for the discard kind, which carries no value in either direction.
            if (v != null)
                throw new InternalException("Value must be null in result buffer.");
        }

        void CheckValueSpecified(object v)
        {
            // Guards the value casts in WriteDwgValue, so a missing value fails with this message
            // rather than a null reference error during unboxing.
            if (v == null)
                throw new InternalException("Value must not be null in result buffer.");
        }

        void SetResultBufferValue(DxfObjectReference val)
        {
            // Callback for the handle-as-string case, run when the reader resolves the parsed
            // handle.
            value = val.Value;
        }

        void SetPointerValue(DxfObjectReference objRef)
        {
            // Callback for the four pointer and owner kinds, storing the resolved object as the
            // value.
            value = objRef.Value;
        }
    }
}
