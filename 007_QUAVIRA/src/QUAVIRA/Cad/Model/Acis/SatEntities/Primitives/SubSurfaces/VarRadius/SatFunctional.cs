/*
 * Variable radius of kind "functional": after the base data comes a 2D spline. The spline is
 * created together with the object, so ReadData and WriteData always work on the same instance.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius
{
    public class SatFunctional : SatVariableRadius
    {
        public const string TagName = "functional";
        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadBody(SatReaderBase reader)
        {
            base.ReadBody(reader);
            spline.ReadData(reader);
        }

        internal override void Write(SatWriterBase writer)
        {
            base.Write(writer);
            spline.WriteData(writer);
        }
        

        private Curves.SatSpline2DPrimitive spline = new Curves.SatSpline2DPrimitive();
    }
}
