/*
 * Law data tagged "SURF" holds a surface and its u and v parameter intervals. They are read and
 * written in the fixed order surface, u, v, after the base data.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law
{
    public class SatSurfaceLawData : SatLawData
    {
        public const string TagName = "SURF";

        private SatSurfacePrimitive surface;
        private BasicSatInterval uInterval;
        private BasicSatInterval vInterval;

        public override string GetTag(int version)
        {
            return SatSurfaceLawData.TagName;
        }

        /// <summary>
        /// The u interval is read before the v interval. Swapping them would silently mix up the
        /// two ranges, because both have the same layout.
        /// </summary>
        internal override void ReadFrom(SatReaderBase reader)
        {
            base.ReadFrom(reader);
            surface = SatSurfacePrimitive.ReadSurface(reader);
            uInterval = new BasicSatInterval(reader);
            vInterval = new BasicSatInterval(reader);
        }

        /// <summary>
        /// Mirrors ReadFrom field for field, with a newline before each of the three parts.
        /// </summary>
        internal override void WriteTo(SatWriterBase writer)
        {
            base.WriteTo(writer);
            writer.WriteNewLine();
            SatSurfacePrimitive.WriteSurface(writer, surface);
            writer.WriteNewLine();
            uInterval.WriteInterval(writer);
            writer.WriteNewLine();
            vInterval.WriteInterval(writer);
        }
    }
}
