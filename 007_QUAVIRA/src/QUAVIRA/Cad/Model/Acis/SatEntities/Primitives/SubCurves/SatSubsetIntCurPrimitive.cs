/*
 * Subset sub curve: the shared sub curve body followed by an extension type and an oriented
 * approximation curve. It is read and written in that order, and it is always written under its
 * current tag.
 */
using System;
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
    public class SatSubsetIntCurPrimitive : SatSubCurvePrimitive
    {
        public const string TagName = "subset_int_cur";
        public const string OldTagName = "subsetintcur";

        public enum ExtensionType
        {
            Curvature,
            Tangent,
        };

        private SatCurvePrimitive orientedApproximation;
        /// <summary>
        /// Stored as the index into ExtensionTypeEnumValues, which ReadEnum returns and
        /// WriteIdentifier takes back.
        /// </summary>
        private int extensionType;

        /// <summary>
        /// Array positions follow the ExtensionType member order, so index 0 is Curvature and index
        /// 1 is Tangent.
        /// </summary>
        public static readonly string[] ExtensionTypeEnumValues = new string[] {
            "curvature", // Index 0
            "tangent",   // Index 1
        };

        public override string GetTag(int version)
        {
            return SatSubsetIntCurPrimitive.TagName;
        }

        /// <summary>
        /// The base body has to come first, because the stream puts the shared fields ahead of this
        /// type's own.
        /// </summary>
        internal override void ReadFrom(SatReaderBase reader)
        {
            base.ReadFrom(reader);
            extensionType = reader.ReadEnum(ExtensionTypeEnumValues);
            orientedApproximation = SatCurvePrimitive.ReadCurve(reader);
        }

        /// <summary>
        /// Mirrors ReadFrom, then ends with a newline after the curve.
        /// </summary>
        internal override void WriteTo(SatWriterBase writer)
        {
            base.WriteTo(writer);
            writer.WriteIdentifier(ExtensionTypeEnumValues, extensionType);
            SatCurvePrimitive.WriteCurve(writer, orientedApproximation);
            writer.WriteNewLine();
        }
    }
}
