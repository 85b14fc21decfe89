/*
 * Variable radius of kind "two_ends": the base extents and parameter range, followed by two radii,
 * radius1 then radius2, read and written in that order.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius
{
    public class SatTwoEnds : SatVariableRadius
    {
        public const string TagName = "two_ends";
        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadBody(SatReaderBase reader)
        {
            base.ReadBody(reader);
            radius1 = reader.ReadDouble();
            radius2 = reader.ReadDouble();
        }

        internal override void Write(SatWriterBase writer)
        {
            base.Write(writer);
            writer.WriteDouble(radius1);
            writer.WriteDouble(radius2);
        }


        private double radius1;
        private double radius2;
    }
}
