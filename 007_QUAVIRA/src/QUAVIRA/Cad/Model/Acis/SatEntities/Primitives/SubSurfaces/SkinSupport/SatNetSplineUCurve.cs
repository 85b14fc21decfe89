/*
 * Prefixes the base skin curve body with a normalized parameter. It is read before the base body,
 * and written before it followed by a line break.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport
{
    public class SatNetSplineUCurve : SatSkinBaseCurve
    {
        internal override void ReadBody(SatReaderBase reader)
        {
            normalizedParameter = reader.ReadDouble();
            base.ReadBody(reader);
        }


        internal override void Write(SatWriterBase writer)
        {
            writer.WriteDouble(normalizedParameter);
            writer.WriteNewLine();
            base.Write(writer);
        }




        private double normalizedParameter;
    }
}
