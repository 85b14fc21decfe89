/*
 * Appends one int, colorIndex, after the inherited attribute fields. ReadFields and WriteFields
 * both handle the base fields first, so this int always comes last.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.TSL
{
    public class SatTSLColorAttribute : SatTSLAttribute
    {
        int colorIndex;

        public const string TagName = "colour-tsl-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            this.colorIndex = reader.ReadInt();
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            writer.WriteInt(this.colorIndex);
        }
    }
}
