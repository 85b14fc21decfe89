/*
 * Parameter-space curve entity with a tag-to-factory table covering the real pcurve and the null
 * pcurve. ReadParameterCurve reads a tag, builds the matching entity and lets it read its body.
 * WriteParameterCurve writes a tag and then the body. A real pcurve body is a toggle, a sub
 * pcurve, a stretch and an offset, in that order.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves
{
	public class SatPCurvePrimitive : ISatEntity, ITagged
	{
        private ToggleOptions.ToggleOption03 toggleOption;
		private SatSubPCurvePrimitive subCurve;
		private double stretch;
		private double offset;

        /// <summary>
        /// Maps "pcurve" and "null_pcurve" to factories. Any other tag makes ReadParameterCurve
        /// throw.
        /// </summary>
        private static readonly Dictionary<string, PCurveFactory> primitives;

        public const string TagName = "pcurve";

		static SatPCurvePrimitive()
		{
			primitives = new Dictionary<string, PCurveFactory>();
            primitives.Add(TagName, delegate () { return new SatPCurvePrimitive(); });
            primitives.Add(SatNullPCurvePrimitive.TagName, delegate () { return new SatNullPCurvePrimitive(); });
		}

		public string GetTag(int version)
		{
			return SatPCurvePrimitive.TagName;
		}

		void ISatEntity.ReadFrom(SatReaderBase reader)
		{
			ReadFrom(reader);
		}

		void ISatEntity.WriteTo(SatWriterBase writer)
		{
			WriteTo(writer);
		}

		/// <summary>
		/// Field order is toggle, sub pcurve, stretch, offset. WriteTo emits the same four in the
		/// same order, with no separators between them.
		/// </summary>
		internal virtual void ReadFrom(SatReaderBase reader)
		{
            toggleOption = new ToggleOptions.ToggleOption03(reader);
			subCurve = SatSubPCurvePrimitive.ReadPrimitive(reader.Fork());
			stretch = reader.ReadDouble();
			offset = reader.ReadDouble();
		}

		internal virtual void WriteTo(SatWriterBase writer)
		{
            writer.WriteSymbol(toggleOption);
			SatSubPCurvePrimitive.WritePrimitive(writer, subCurve);
			writer.WriteDouble(stretch);
			writer.WriteDouble(offset);
		}

        #region Internals

        /// <summary>
        /// Returns ISatEntity rather than SatPCurvePrimitive because the null pcurve is a separate
        /// type that shares only the interface.
        /// </summary>
        internal static ISatEntity ReadParameterCurve(SatReaderBase reader)
        {
            string tag = reader.ReadString();
            PCurveFactory createPCurve;
            if (!primitives.TryGetValue(tag, out createPCurve))
            {
                throw new SatFormatException($"Unrecognized pcurve type: {tag}");
            }
            ISatEntity primitive = createPCurve();
            primitive.ReadFrom(reader);
            return primitive;
        }

        /// <summary>
        /// The tag comes from pcurve and the body from primitive, so the caller must pass a
        /// matching pair for the stream to read back through ReadParameterCurve.
        /// </summary>
        internal static void WriteParameterCurve(SatWriterBase writer, ISatEntity primitive, ITagged pcurve)
        {
            writer.WriteString(pcurve.GetTag(writer.Version));
            primitive.WriteTo(writer);
        }

        private delegate ISatEntity PCurveFactory();

        #endregion
    }
}
