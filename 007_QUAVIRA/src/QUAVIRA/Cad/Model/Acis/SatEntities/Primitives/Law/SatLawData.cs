/*
 * Base for law data items, with a tag-to-factory table for dispatch. ReadLawData reads a tag,
 * builds the matching subclass and lets it read its own fields. WriteLawData writes the instance's
 * tag and then its fields, so the two stay symmetric.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law
{
    public abstract class SatLawData : ISatEntity, ITagged
    {
        /// <summary>
        /// Built once in the static constructor. It holds one entry per known tag ("EDGE", "SURF",
        /// "TRANS"), and adding a subclass means adding an entry here.
        /// </summary>
        private static readonly Dictionary<string, LawDataFactory> primitives;
        
        static SatLawData()
        {
            primitives = new Dictionary<string, LawDataFactory>();
            primitives.Add(SatEdgeLawData.TagName, delegate () { return new SatEdgeLawData(); });
            primitives.Add(SatSurfaceLawData.TagName, delegate () { return new SatSurfaceLawData(); });
            primitives.Add(SatTransformLawData.TagName, delegate () { return new SatTransformLawData(); });
        }

        public abstract string GetTag(int version);

        internal static SatLawData ReadLawData(SatReaderBase reader)
        {
            string tag = reader.ReadString();
            LawDataFactory createLawData;
            // An unknown tag can't be skipped, because its field layout is unknown, so reading
            // stops with a format error.
            if (!primitives.TryGetValue(tag, out createLawData))
            {
                throw new SatFormatException($"Unrecognized law data type: {tag}");
            }
            // The factory returns an empty instance. Its fields are only filled by the ReadFrom
            // call that follows.
            SatLawData lawData = createLawData();
            lawData.ReadFrom(reader);
            return lawData;
        }

        internal static void WriteLawData(SatWriterBase writer, SatLawData data)
        {
            string tag = data.GetTag(writer.Version);
            writer.WriteString(tag);
            data.WriteTo(writer);
        }

        /// <summary>
        /// The explicit interface members forward to the internal virtuals, so subclasses override
        /// those and callers outside the assembly can't call them directly.
        /// </summary>
        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadFrom(reader);
        }

        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            WriteTo(writer);
        }

        /// <summary>
        /// Empty in the base, so subclasses that call base.ReadFrom or base.WriteTo add nothing to
        /// the stream.
        /// </summary>
        internal virtual void ReadFrom(SatReaderBase reader)
        {
        }

        internal virtual void WriteTo(SatWriterBase writer)
        {
        }

        private delegate SatLawData LawDataFactory();
    }
}
