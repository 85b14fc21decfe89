using System.Diagnostics.CodeAnalysis;
using QUAVIRA.Cad.IO;
using QUAVIRA.Collections;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Generic SAT-file sub-entity.
    /// </summary>
    public abstract class SatSubEntity : ISatSerializable, ITagged
    {
        #region ISatSerializable Members

        /// <summary>
        /// The interface members forward to the internal virtual methods, so subclasses override
        /// ReadContent and WriteContent instead of the interface members.
        /// </summary>
        void ISatSerializable.ReadContent(SatReaderBase satReader)
        {
            ReadContent(satReader);
        }

        void ISatSerializable.WriteContent(SatWriterBase satWriter)
        {
            WriteContent(satWriter);
        }

        #endregion

        #region ITagged Members

        /// <summary>
        /// Returns the SAT tag for this sub-entity.
        /// </summary>
        /// <param name="version">The SAT version that the tag refers to.</param>
        /// <returns>The SAT tag for this sub-entity.</returns>
        public abstract string GetTag(int version);

        #endregion

        /// <summary>
        /// By default a sub-entity reads and writes no content.
        /// </summary>
        internal virtual void ReadContent(SatReaderBase satReader)
        {
        }

        internal virtual void WriteContent(SatWriterBase satWriter)
        {
        }
    }
}
