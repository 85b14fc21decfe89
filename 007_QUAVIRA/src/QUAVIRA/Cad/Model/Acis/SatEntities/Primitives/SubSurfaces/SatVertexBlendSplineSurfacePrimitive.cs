/*
 * Reads and writes a vertex blend surface record: a count, that many body geometry profiles, then
 * an integer and a double. Neither content method calls the base class, so no shared sub-surface
 * data is read or written for this record. The binary-format read and the flag write are
 * overridden with empty bodies.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BodyGeometry;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    public class SatVertexBlendSplineSurfacePrimitive : SatSubSurfacePrimitive
    {
        public const string OldTagName = "vertexblendsur";
        public const string TagName = "VBL_SURF";


        internal override int ReadSpecialIndex(SatReaderBase reader)
        {
            return 20900;
        }


        /// <summary>
        /// Versions of 21200 and above get "VBL_SURF"; lower ones get "vertexblendsur".
        /// </summary>
        public override string GetTag(int version)
        {
            if (version >= 21200)
            {
                return TagName;
            }
            return OldTagName;
        }


        internal override void ReadContent(SatReaderBase reader)
        {
            int profileCount = reader.ReadInt();
            // A negative count is rejected before any list is built. A count of zero gives an
            // empty array, and the loop reads nothing.
            if (profileCount < 0)
            {
                throw new SatFormatException("Invalid profile count: " + profileCount);
            }
            List<SatBodyGeometry> profiles = new List<SatBodyGeometry>();
            for (int i = 0; i < profileCount; i++)
            {
                profiles.Add(SatBodyGeometry.ReadBodyGeometry(reader));
            }
            profileOrCurveGeometry = profiles.ToArray();
            sinCurvatureAngle = reader.ReadInt();
            tangenceOffset = reader.ReadDouble();
        }


        internal override void WriteContent(SatWriterBase writer)
        {
            // The count written is the array length, so a record read with N profiles writes N
            // back, followed by the same N entries in order.
            int count = profileOrCurveGeometry.Length;
            writer.WriteInt(count);
            for (int i = 0; i < count; i++)
            {
                SatBodyGeometry.WriteBodyGeometry(writer, profileOrCurveGeometry[i]);
            }
            writer.WriteInt(sinCurvatureAngle);
            writer.WriteDouble(tangenceOffset);
        }


        internal override void ReadContentBinaryFormat(SatReaderBase reader)
        {
            // Not implemented.
        }


        internal override void WriteFlag(SatWriterBase writer)
        {
            // Not implemented.
        }




        private int sinCurvatureAngle;
        private SatBodyGeometry[] profileOrCurveGeometry;
        private double tangenceOffset;
    }
}
