/*
 * Variable radius of kind "elliptical": after the base data it stores six doubles and a toggle,
 * read and written in the same order.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius
{
    public class SatRotationalRadiusEllipse : SatVariableRadius
    {
        public const string TagName = "elliptical";

        public override string GetTag(int version)
        {
            return TagName;
        }


        internal override void ReadBody(SatReaderBase reader)
        {
            base.ReadBody(reader);
            param1 = reader.ReadDouble();
            param2 = reader.ReadDouble();
            param3 = reader.ReadDouble();
            param4 = reader.ReadDouble();
            param5 = reader.ReadDouble();
            param6 = reader.ReadDouble();
            // The toggle is replaced by a new instance on each read and comes after all six
            // doubles.
            spline = new ToggleOptions.ToggleOption12(reader);
        }


        internal override void Write(SatWriterBase writer)
        {
            base.Write(writer);
            writer.WriteDouble(param1);
            writer.WriteDouble(param2);
            writer.WriteDouble(param3);
            writer.WriteDouble(param4);
            writer.WriteDouble(param5);
            writer.WriteDouble(param6);
            writer.WriteSymbol(spline);
        }

        /// <summary>
        /// Six unnamed doubles, kept only to be written back in the order they were read.
        /// </summary>
        private double param1;
        private double param2;
        private double param3;
        private double param4;
        private double param5;
        private double param6;
        private ToggleOptions.ToggleOption12 spline;
    }
}
