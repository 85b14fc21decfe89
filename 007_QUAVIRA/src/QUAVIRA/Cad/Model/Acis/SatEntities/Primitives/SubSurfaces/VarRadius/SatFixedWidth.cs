/*
 * Variable radius of kind "fixed_width": the base extents and parameter range, followed by a
 * single width, read and written in that order.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius
{
    public class SatFixedWidth : SatVariableRadius
    {
        public const string TagName = "fixed_width";
        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadBody(SatReaderBase reader)
        {
            base.ReadBody(reader);
            width = reader.ReadDouble();
        }

        internal override void Write(SatWriterBase writer)
        {
            base.Write(writer);
            writer.WriteDouble(width);
        }


        private double width;
    }
}
