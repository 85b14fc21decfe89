/*
 * Law data tagged "TRANS" that holds only a transform. The transform object is created up front
 * and fills itself from the stream.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law
{
    public class SatTransformLawData : SatLawData
    {
        public const string TagName = "TRANS";

        private SatTransform transform = new SatTransform();

        public override string GetTag(int version)
        {
            return SatTransformLawData.TagName;
        }

        /// <summary>
        /// The base ReadFrom is empty, so skipping the base call changes nothing in the stream. The
        /// transform reads its fields into the instance created at construction.
        /// </summary>
        internal override void ReadFrom(SatReaderBase reader)
        {
            transform.ReadFields(reader);
        }

        internal override void WriteTo(SatWriterBase writer)
        {
            // A newline comes first, then the transform's fields.
            writer.WriteNewLine();
            transform.WriteFields(writer);
        }
    }
}
