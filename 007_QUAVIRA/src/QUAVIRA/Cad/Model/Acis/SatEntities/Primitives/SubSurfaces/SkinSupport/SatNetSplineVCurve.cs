/*
 * Extends the U-curve body with an underlying surface. The surface is read and written only for
 * versions below AcisVersion14_0 and at or above AcisVersion208_0_Gate76. For any other version
 * nothing follows the inherited data.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport
{
    public class SatNetSplineVCurve : SatNetSplineUCurve
    {
        internal override void ReadBody(SatReaderBase reader)
        {
            base.ReadBody(reader);
            if (reader.Version >= AcisFormat.AcisVersion14_0)
            {
                return;
            }
            if (reader.Version < AcisFormat.AcisVersion208_0_Gate76)
            {
                return;
            }
            underlyingSurface = SatSurfacePrimitive.ReadSurface(reader);
        }


        internal override void Write(SatWriterBase writer)
        {
            base.Write(writer);
            // This line break is written for every version, before the version checks run.
            writer.WriteNewLine();
            if (writer.Version >= AcisFormat.AcisVersion14_0)
            {
                return;
            }
            if (writer.Version < AcisFormat.AcisVersion208_0_Gate76)
            {
                return;
            }
            SatSurfacePrimitive.WriteSurface(writer, underlyingSurface);
        }
    }
}
