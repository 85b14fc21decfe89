using QUAVIRA.Cad.IO;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law
{
    public class SatEdgeLawData : SatLawData
    {
        public const string TagName = "EDGE";

        private SatCurvePrimitive curve;
        private double scale;
        private double offset;

        public override string GetTag(int version)
        {
            return SatEdgeLawData.TagName;
        }

        /// <summary>
        /// Reads curve, scale and offset in order; writing splits them over separate records.
        /// </summary>
        internal override void ReadFrom(SatReader reader)
        {
            base.ReadFrom(reader);
            curve = SatCurvePrimitive.Create(reader);
            scale = reader.ReadDouble();
            offset = reader.ReadDouble();
        }

        internal override void WriteTo(SatWriter writer)
        {
            base.WriteTo(writer);
            writer.EndRecord();
            SatCurvePrimitive._Save(writer, curve);
            writer.EndRecord();
            writer.WriteDouble(scale);
            writer.EndRecord();
            writer.WriteDouble(offset);
        }
    }
}
