/*
 * Adds roundCenterCurveScaleFactor as one double after all inherited fields. ReadFields and
 * WriteFields each call the base method first, so in both directions the base record is complete
 * before this value.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys
{
    public class SatSysBlendFaceFaceBlendConstBlendConstRoundAttribute : SatSysBlendFaceFaceBlendConstRoundAttribute
    {
        double roundCenterCurveScaleFactor;

        public const string TagName = "const_round-const_round-ffblend-blend-sys-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            this.roundCenterCurveScaleFactor = reader.ReadDouble();
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            writer.WriteDouble(this.roundCenterCurveScaleFactor);
        }
    }
}
