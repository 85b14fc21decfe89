/*
 * Law data tagged "EDGE" holds a curve plus a scale and an offset, read and written in that fixed
 * order after the base data.
 */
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
        /// The reads must stay in the same order as the writes in WriteTo (curve, scale, offset),
        /// or every later value in the stream shifts.
        /// </summary>
        internal override void ReadFrom(SatReaderBase reader)
        {
            base.ReadFrom(reader);
            curve = SatCurvePrimitive.ReadCurve(reader);
            scale = reader.ReadDouble();
            offset = reader.ReadDouble();
        }

        /// <summary>
        /// Each field goes on its own line, separated by newlines. The curve is written through the
        /// same static helper whose counterpart ReadFrom uses.
        /// </summary>
        internal override void WriteTo(SatWriterBase writer)
        {
            base.WriteTo(writer);
            writer.WriteNewLine();
            SatCurvePrimitive.WriteCurve(writer, curve);
            writer.WriteNewLine();
            writer.WriteDouble(scale);
            writer.WriteNewLine();
            writer.WriteDouble(offset);
        }
    }
}
