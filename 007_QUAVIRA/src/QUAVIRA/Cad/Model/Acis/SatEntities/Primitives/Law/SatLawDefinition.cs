/*
 * A law definition read from a SAT stream: a name, then, unless the name matches a looked-up
 * string, a count and that many law data items dispatched through SatLawData. Writing emits the
 * name and, unless the name matches a looked-up string, the count and the items in the same order.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law
{
    public class SatLawDefinition : ISatEntity
    {
        private string name;
        /// <summary>
        /// Left null when ReadFrom returns early after the name.
        /// </summary>
        private SatLawData[] lawDataArray;

        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadFrom(reader);
        }

        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            WriteTo(writer);
        }

        internal virtual void ReadFrom(SatReaderBase reader)
        {
            name = reader.ReadString();
            if (name == StringLookup.GetString(64963))
            {
                // Do not read anything else.
                return;
            }
            int count = reader.ReadInt();
            // Zero is accepted and gives an empty array. A negative count stops reading with a
            // format error before anything is allocated.
            if (count < 0)
            {
                throw new SatFormatException($"Invalid law data count: {count}");
            }
            List<SatLawData> lawDataList = new List<SatLawData>();
            for (int i = 0; i < count; i++)
            {
                // Each item reads its own tag and fields, so the items must follow one another in
                // the stream with no separators to skip.
                lawDataList.Add(SatLawData.ReadLawData(reader));
            }
            lawDataArray = lawDataList.ToArray();
        }

        internal virtual void WriteTo(SatWriterBase writer)
        {
            writer.WriteString(name);
            if (name == StringLookup.GetString(64955))
            {
                return;
            }
            writer.WriteNewLine();
            // Assumes lawDataArray was filled by ReadFrom. The count is written before the items
            // so a reader can size its loop.
            int count = lawDataArray.Length;
            writer.WriteInt(count);
            writer.WriteNewLine();
            for (int i = 0; i < count; i++)
            {
                SatLawData.WriteLawData(writer, lawDataArray[i]);
            }
        }
    }
}
