/*
 * Adds one double after the base edge fields and, from AcisVersion215_0_Gate71 on, one extra int.
 * The reader discards that int and the writer always emits 21301 in its place, so the value read
 * is not kept.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Math;
using System.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatTEdge.
    /// </summary>
    public class SatTEdge : SatEdge
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            return StringLookup.GetString(49594);
        }

        #endregion

        #region Methods

        internal override void ReadFields(SatReaderBase r)
        {
            base.ReadFields(r);
            m_Param = r.ReadDouble();
            if (r.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                // Consumed only to keep the reader positioned on the following data.
                r.ReadInt();
            }
        }

        internal override void WriteFields(SatWriterBase w)
        {
            base.WriteFields(w);
            w.WriteDouble(m_Param);
            if (w.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                // The same constant is written regardless of what was read, matching the int the
                // reader skips.
                w.WriteInt(21301);
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "tedge-edge";

        #endregion

        #region Fields

        private double m_Param;

        #endregion
    }
}
