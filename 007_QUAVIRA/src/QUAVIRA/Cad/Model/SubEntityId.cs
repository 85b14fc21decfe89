using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model
{
    /// <summary>
    /// A SubEntityId identifies a face, edge or vertex.
    /// </summary>
    public class SubEntityId : IGraphCloneable
    {
        /// <summary>
        /// This is the class name used for these identifiers in the drawing formats.
        /// </summary>
        internal const string SubentIdClassName = "AcDbSubentId";

        SubentType subentType;

        string subEntityClassName;

        int index;

        /// <summary>
        /// The type of the subentity.
        /// </summary>
        public SubentType Type { get => subentType; set => subentType = value; }

        /// <summary>
        /// The subentity class name.
        /// </summary>
        public string SubEntityClassName { get => subEntityClassName; set => subEntityClassName = value; }

        /// <summary>
        /// The index of the subentity within its type.
        /// </summary>
        public int Index { get => index; set => index = value; }

        /// <summary>
        /// Clones this instance if not yet part of the context.
        /// </summary>
        /// <param name="cloneContext">The clone context.</param>
        /// <returns>The clone, if it wasn't part of the context yet; otherwise the
        /// already existing clone.</returns>
        public virtual IGraphCloneable Clone(CloneContext cloneContext)
        {
            SubEntityId clone = (SubEntityId)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new SubEntityId();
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
        public virtual void CopyFrom(SubEntityId from, CloneContext cloneContext)
        {
            SubEntityId cast = from;
            subentType = cast.subentType;
            subEntityClassName = cast.subEntityClassName;
            index = cast.index;
        }

        internal virtual string AcClass { get { return SubentIdClassName; } }

        internal void ReadDwgFields(DwgEntityReader r)
        {
            DwgBitReader br = r.CurrentStream;
            // Field order is fixed by the format: type, index, then a flag bit telling whether a
            // class name follows.
            subentType = (SubentType)br.ReadBitLong();
            index = br.ReadBitLong();
            // When the flag is clear the class name is left unchanged, so a reused instance keeps
            // its earlier name.
            if (br.ReadBit())
                subEntityClassName = br.ReadString();
        }

        internal void WriteDwgFields(DwgEntityWriter w)
        {
            var bw = w.RecordWriter;
            bw.WriteBitLong((int)subentType);
            bw.WriteBitLong(index);
            // A null and an empty class name are both written as absent, so an empty name reads
            // back as null.
            var hasClassName = !string.IsNullOrEmpty(subEntityClassName);
            bw.WriteBit(hasClassName);
            if (hasClassName)
                bw.WriteString(subEntityClassName);
        }

        internal void ReadDxfFields(DxfReader dxfReader)
        {
            // Type and index share group code 90 and are told apart only by their order.
            subentType = (SubentType)dxfReader.ReadShort(90);
            index = dxfReader.ReadInt(90);
            if (dxfReader.CurrentToken.GroupCode == 290)
                subEntityClassName = dxfReader.ReadString(1);
        }

        internal void WriteDxfFields(DxfWriter dxfWriter)
        {
            // The type is narrowed to 16 bits before writing, matching the 16-bit read; types
            // outside the short range do not round-trip.
            dxfWriter.WriteValue(90, (int)(short)subentType);
            dxfWriter.WriteValue(90, index);
            var hasClassName = !string.IsNullOrEmpty(subEntityClassName);
            // The boolean under code 290 says whether a class name under code 1 follows.
            dxfWriter.WriteValue(290, hasClassName);
            if (hasClassName)
                dxfWriter.WriteValue(1, subEntityClassName);
        }
    }
}
