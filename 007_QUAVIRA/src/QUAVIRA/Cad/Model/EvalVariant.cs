using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Collections.Generic;
namespace QUAVIRA.Cad.Model
{
    /// <summary>
    /// ResultBuffer holding an evaluation variant value.
    /// </summary>
    /// <remarks>
    /// On read, a 309 value equal to the NULL marker is replaced by an empty value.
    /// On write, the NULL marker is written as a 309 value.
    /// </remarks>
    public class EvalVariant
        : ResultBuffer
    {
        /// <summary>
        /// Compared exactly, case and spacing included, against 309 string values on read, and
        /// written back verbatim as the 309 value on save.
        /// </summary>
        const string NullKeyword = "AcDbEvalVariant NULL = -9999";
        /// <summary>
        /// Creates an empty EvalVariant.
        /// </summary>
        public EvalVariant()
        {
        }
        /// <summary>
        /// Creates an EvalVariant with the given type code and value.
        /// </summary>
        /// <param name="resultType">The type code of the value.</param>
        /// <param name="value">The value.</param>
        public EvalVariant(short resultType, object value)
            : base(resultType, value)
        {
        }
        /// <summary>
        /// See <see cref="IGraphCloneable.Clone"/>.
        /// </summary>
        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            // Looking up an existing clone first keeps shared references and cycles in the object
            // graph pointing at a single copy.
            EvalVariant clone = (EvalVariant)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new EvalVariant();
                // Registered before CopyFrom so that a reference back to this buffer during the
                // copy resolves to the same clone instead of recursing.
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }
        /// <summary>
        /// See <see cref="ResultBuffer.CopyFrom"/>.
        /// </summary>
        public override void CopyFrom(ResultBuffer from, CloneContext cloneContext)
        {
            base.CopyFrom(from, cloneContext);
            EvalVariant source = (EvalVariant)from;
        }
        /// <summary>
        /// See <see cref="ResultBuffer.ReadDxfValue"/>.
        /// </summary>
        internal override void ReadDxfValue(DxfReader reader)
        {
            base.ReadDxfValue(reader);
            // The cast assumes a 309 value is a string; any other value type here would throw.
            if (ResultType == 309 && (string)Value == NullKeyword)
            {
                // Swapping to type -9999 with a null value means a later save goes through
                // WriteDxfNone, which restores the marker text.
                ResultType = -9999;
                Value = null;
            }
        }
        /// <summary>
        /// See <see cref="ResultBuffer.WriteDxfNone"/>.
        /// </summary>
        internal override void WriteDxfNone(DxfWriter writer)
        {
            // Writes the marker regardless of the current value, so a loaded NULL survives a load
            // and save round trip.
            writer.WriteValue(309, NullKeyword);
        }
    }
}
