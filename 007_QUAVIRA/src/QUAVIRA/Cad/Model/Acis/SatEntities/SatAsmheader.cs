/*
 * Reads and writes the asmheader record, which adds one string after the base entity fields, and
 * installs itself as the header of the file it is registered to.
 */
using System.Diagnostics.CodeAnalysis;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    public class SatAsmheader : SatEntity
    {
        public const string TagName = "asmheader";

        private string extendedVersion;

        public string ExtentedVersion
        {
            get { return extendedVersion; }
        }

        public override string GetTag(int version)
        {
            return "asmheader";
        }

        internal override void ReadFields(SatReaderBase satReader)
        {
            base.ReadFields(satReader);
            // Read after the base fields, matching the order WriteFields uses, so that a written
            // header reads back the same way.
            extendedVersion = satReader.ReadString();
        }

        internal override void WriteFields(SatWriterBase satWriter)
        {
            base.WriteFields(satWriter);
            satWriter.WriteString(extendedVersion);
        }

        public override void RegisterToFile(SatFile satFile)
        {
            // Replaces any header set earlier, so the file keeps the last one registered.
            satFile.Asmheader = this;
        }
    }
}
