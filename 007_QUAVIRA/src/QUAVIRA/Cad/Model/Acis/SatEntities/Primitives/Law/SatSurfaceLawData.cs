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
        /// Read order: surface, u interval, v interval; WriteTo keeps this order and puts each on
        /// its own record.
        /// </summary>
        internal override void ReadFrom(SatReader reader)
        {
            base.ReadFrom(reader);
            surface = SatSurfacePrimitive.Create(reader);
            uInterval = new BasicSatInterval(reader);
            vInterval = new BasicSatInterval(reader);
        }

        internal override void WriteTo(SatWriter writer)
        {
            base.WriteTo(writer);
            writer.EndRecord();
            SatSurfacePrimitive._Save(writer, surface);
            writer.EndRecord();
            uInterval.WriteInterval(writer);
            writer.EndRecord();
            vInterval.WriteInterval(writer);
        }
    }
}
