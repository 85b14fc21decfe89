/*
 * Reads and writes a variable radius blend surface record tagged "varblendsplsur". It appends to
 * the base blend data a center curve and a cross-section toggle. Depending on version, it then
 * adds an oriented-center toggle, and a law range with height and angle splines. WriteContent
 * follows the same order as ReadContent and adds line breaks between the groups.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    /// <summary>
    /// SAT variable radius blend surface.
    /// </summary>
    public class SatVarBlendSplineSurfacePrimitive : SatBlendSplineSurfacePrimitive
    {
        public const string OldTagName = "varblendsplsur";

        public override string GetTag(int version)
        {
            return OldTagName;
        }


        internal override void ReadContent(SatReaderBase reader)
        {
            base.ReadContent(reader);
            centerCurve = SatCurvePrimitive.ReadCurve(reader);
            varCrossSection = new ToggleOptions.ToggleOption27(reader);
            // Present from AcisVersion4_0_Gate45 on; for older files orientedCenter is left
            // unassigned.
            if (AcisFormat.AcisVersion4_0_Gate45 <= reader.Version)
            {
                orientedCenter = new ToggleOptions.ToggleOption28(reader);
            }
            if (AcisFormat.AcisVersion14_0 <= reader.Version)
            {
                lawRange = new BasicSatInterval(reader);
                // Both splines are created fresh on every read and filled in stream order, height
                // before angle.
                height = new Curves.SatSpline2DPrimitive();
                angle = new Curves.SatSpline2DPrimitive();
                height.ReadData(reader);
                angle.ReadData(reader);
            }
        }


        internal override void WriteContent(SatWriterBase writer)
        {
            base.WriteContent(writer);
            SatCurvePrimitive.WriteCurve(writer, centerCurve);
            // These line breaks only shape the text output; ReadContent consumes no token for
            // them.
            writer.WriteNewLine();
            writer.WriteSymbol(varCrossSection);
            writer.WriteNewLine();
            if (AcisFormat.AcisVersion4_0_Gate45 <= writer.Version)
            {
                writer.WriteSymbol(orientedCenter);
                writer.WriteNewLine();
            }
            // Uses the writer's version, so the law range and both splines are emitted only when
            // writing at AcisVersion14_0 or later.
            if (AcisFormat.AcisVersion14_0 <= writer.Version)
            {
                lawRange.WriteInterval(writer);
                height.WriteData(writer);
                angle.WriteData(writer);
                writer.WriteNewLine();
            }
        }




        private SatCurvePrimitive centerCurve;
        private ToggleOptions.ToggleOption27 varCrossSection;
        private ToggleOptions.ToggleOption28 orientedCenter;
        private BasicSatInterval lawRange;
        private Curves.SatSpline2DPrimitive height;
        private Curves.SatSpline2DPrimitive angle;
    }
}
