/*
 * Extends the coedge record with two doubles, then, from PcurveVersion on, a pointer to a pcurve
 * entity, and from AcisVersion218_0_Gate74 on, a presence int followed by a curve. A pointer may
 * name an entity the reader has not produced yet. In that case SetPcurve is registered as a
 * callback so the reference is filled in later. WriteFields emits the same fields in the same
 * order under the same version tests.
 */
using System;
using System.Text;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatTCoedge.
    /// </summary>
    public class SatTCoedge : SatCoedge
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            return StringLookup.GetString(49614);
        }

        #endregion

        #region Methods

        internal override void ReadFields(SatReaderBase r)
        {
            base.ReadFields(r);
            m_Param0 = r.ReadDouble();
            m_Param1 = r.ReadDouble();
            if (r.Version >= AcisFormat.PcurveVersion)
            {
                int pcurveIndex = r.ReadPointer();
                // A negative pointer index means there is no pcurve.
                if (pcurveIndex < 0)
                {
                    // Null pcurve.
                    m_Pcurve = null;
                }
                else
                {
                    // When the indexer yields null for this index, SetPcurve is registered for it,
                    // so m_Pcurve is set later through the callback.
                    m_Pcurve = (SatGraphicalEntity) r[pcurveIndex];
                    if (m_Pcurve == null)
                    {
                        r.RegisterEntity(pcurveIndex, new SatEntityHandler(SetPcurve));
                    }
                }
            }
            else
            {
                m_Pcurve = null;
            }
            // The defaults apply whenever the version is older than AcisVersion218_0_Gate74 or no
            // curve follows.
            m_CurvePrimitive = new SatNullCurvePrimitive();
            m_TolCurvePresence = 0;
            if (r.Version >= AcisFormat.AcisVersion218_0_Gate74)
            {
                m_TolCurvePresence = r.ReadInt();
                // A binary reader always reads a curve, even when the presence value is 0. A text
                // reader reads one only for a nonzero value.
                if (m_TolCurvePresence != 0 || r is BinarySatReader)
                {
                    m_CurvePrimitive = SatCurvePrimitive.ReadCurve(r);
                }
            }
        }

        internal override void WriteFields(SatWriterBase w)
        {
            base.WriteFields(w);
            w.WriteDouble(m_Param0);
            w.WriteDouble(m_Param1);
            if (w.Version >= AcisFormat.PcurveVersion)
            {
                w.WritePointer(m_Pcurve);
            }
            if (w.Version >= AcisFormat.AcisVersion218_0_Gate74)
            {
                w.WriteInt(m_TolCurvePresence);
                // Applies the same rule as the reader, so a binary file always carries a curve
                // here and a text file only when m_TolCurvePresence is nonzero.
                if (m_TolCurvePresence != 0 || w is BinarySatWriter)
                {
                    SatCurvePrimitive.WriteCurve(w, m_CurvePrimitive);
                }
            }
        }

        /// <summary>
        /// Callback for RegisterEntity; it casts the delivered entity to SatGraphicalEntity.
        /// </summary>
        private void SetPcurve(SatEntity value)
        {
            m_Pcurve = (SatGraphicalEntity) value;
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "tcoedge-coedge";

        #endregion

        #region Fields

        private double m_Param0;
        private double m_Param1;
        private SatGraphicalEntity m_Pcurve;
        private SatCurvePrimitive m_CurvePrimitive;
        private int m_TolCurvePresence;

        #endregion
    }
}
