/*
 * Reads and writes a tube surface record tagged "tubesur". After the base content come a radius
 * and a curve, unless isPipeMode is set, in which case both methods stop after the base data.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    public class SatTubeSplineSurfacePrimitive : SatSubSurfacePrimitive
    {
        public const string OldTagName = "tubesur";

        public override string GetTag(int version)
        {
            return OldTagName;
        }


        internal override void ReadContent(SatReaderBase reader)
        {
            base.ReadContent(reader);
            if (isPipeMode)
            {
                return;
            }
            radius = reader.ReadDouble();
            curve = QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves.SatCurvePrimitive.ReadCurve(reader);
        }


        internal override void WriteContent(SatWriterBase writer)
        {
            base.WriteContent(writer);
            if (isPipeMode)
            {
                return;
            }
            writer.WriteDouble(radius);
            SatCurvePrimitive.WriteCurve(writer, curve);
        }




        protected double radius;
        protected QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves.SatCurvePrimitive curve;
        /// <summary>
        /// Not assigned in this class, so it keeps the default false unless a derived class sets
        /// it. Read and write must see the same value for the layout to match.
        /// </summary>
        protected bool isPipeMode;
    }
}
