/*
 * Extends the edge taper spline surface record with two inherited doubles, sinValue and cosValue.
 * They are read and written after the base content only for AcisVersion3_0_Gate38 or later. GetTag
 * returns "swept_tpr_spl_sur" for every version.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    public class SatSweptTaperSplineSurfacePrimitive : SatEdgeTaperSplineSurfacePrimitive
    {
        public const string TagName = "swept_tpr_spl_sur";
        public const string OldTagName = "swepttapersur";


        public override string GetTag(int version)
        {
            return TagName;
        }


        internal override void ReadContent(SatReaderBase reader)
        {
            base.ReadContent(reader);
            // For older versions this read leaves the two inherited fields untouched.
            if (reader.Version >= AcisFormat.AcisVersion3_0_Gate38)
            {
                sinValue = reader.ReadDouble();
                cosValue = reader.ReadDouble();
            }
        }


        internal override void WriteContent(SatWriterBase writer)
        {
            base.WriteContent(writer);
            if (writer.Version >= AcisFormat.AcisVersion3_0_Gate38)
            {
                writer.WriteDouble(sinValue);
                writer.WriteDouble(cosValue);
            }
        }
    }
}
