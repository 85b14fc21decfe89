/*
 * Surface sub curve: the shared sub curve body plus one toggle, present only in streams at or
 * above 1.5 gate 10. It is always written under its current tag.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves
{
    public class SatSurfIntCurPrimitive : SatSubCurvePrimitive
    {
        public const string TagName = "surf_int_cur";
        public const string OldTagName = "surfcur";

        /// <summary>
        /// Read and written only at or above 1.5 gate 10. When read from an older stream, the field
        /// keeps its default.
        /// </summary>
        private ToggleOptions.ToggleOption10 perpendicularOffset;

        public override string GetTag(int version)
        {
            return SatSurfIntCurPrimitive.TagName;
        }

        /// <summary>
        /// Below the gate the stream holds nothing after the base body, so reading one more value
        /// would consume the next entity's data.
        /// </summary>
        internal override void ReadFrom(SatReaderBase reader)
        {
            base.ReadFrom(reader);
            if (reader.Version >= AcisFormat.AcisVersion1_5_Gate10)
            {
                perpendicularOffset = new ToggleOptions.ToggleOption10(reader);
            }
        }

        /// <summary>
        /// Uses the same gate as ReadFrom, so a target version below 1.5 gate 10 drops the toggle.
        /// </summary>
        internal override void WriteTo(SatWriterBase writer)
        {
            base.WriteTo(writer);
            if (writer.Version >= AcisFormat.AcisVersion1_5_Gate10)
            {
                writer.WriteSymbol(perpendicularOffset);
            }
        }
    }
}
