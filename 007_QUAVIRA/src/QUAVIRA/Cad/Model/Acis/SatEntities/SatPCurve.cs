/*
 * Reads and writes the SAT pcurve record. After the fields shared by graphical entities comes an
 * integer type, which selects either an inline parameter-space curve or a reference to another
 * curve with an optional fit interval. WriteFields emits the fields in the same order that
 * ReadFields consumes them, so the two must change together.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>The &quot;pcurve&quot; entity in the ASAT file.</summary>
    public class SatPCurve : SatGraphicalEntity
    {
        private ISatEntity _geometry;
        private int _type;
        private SatCurve _fitTol;
        private BasicSatInterval _fitData;

        /// <summary>The tag of above entity.</summary>
        public const string TagName = "pcurve";

        /// <see cref="SatEntity.GetTag" />
        public override string GetTag(int version)
        {
            return StringLookup.GetString(49222);
        }

        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            // Type 0 means the geometry is stored inline; any other value means a curve pointer
            // follows instead.
            _type = reader.ReadInt();
            if (_type == 0)
            {
                _geometry = new SatPCurvePrimitive();
                _geometry.ReadFrom(reader);
            }
            else
            {
                // The referenced curve may not be loaded yet, so the pointer is resolved later
                // through the callback, which casts the entity to SatCurve.
                reader.RegisterEntity(reader.ReadPointer(), DefferedWriteFitTol);
                if (reader.Version >= AcisFormat.AcisVersion1_5_Gate11)
                {
                    double fitStart = reader.ReadDouble();
                    double fitEnd = reader.ReadDouble();
                    _fitData = new BasicSatInterval(fitStart, fitEnd);
                }
            }
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            writer.WriteInt(_type);
            if (_type == 0)
            {
                _geometry.WriteTo(writer);
            }
            else
            {
                writer.WritePointer(_fitTol);
                // The interval exists only from version 1.5 gate 11 onwards, matching the read
                // side.
                if (writer.Version >= AcisFormat.AcisVersion1_5_Gate11)
                {
                    writer.WriteDouble(_fitData.Start);
                    writer.WriteDouble(_fitData.End);
                }
            }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SatPCurve" />.
        /// </summary>
        public SatPCurve()
        {
        }

        private void DefferedWriteFitTol(SatEntity satEntity)
        {
            _fitTol = (SatCurve)satEntity;
        }
    }
}
