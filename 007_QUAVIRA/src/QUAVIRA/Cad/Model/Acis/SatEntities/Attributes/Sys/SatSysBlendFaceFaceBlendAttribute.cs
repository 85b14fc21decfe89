/*
 * Reads and writes a face-face blend attribute record that comes after the inherited attribute
 * fields. Reading and writing walk the same sequence: convexity, two support-face pointers, two
 * radii, version-gated groups, an embedded surface and two trailing ints. A gated group is present
 * only when the reader's or writer's Version reaches its AcisFormat constant. On read, absent
 * groups get zero or disabled defaults.
 */
using System;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys
{
    public class SatSysBlendFaceFaceBlendAttribute : SatSysBlendAttribute
    {
        int convexityStatus;
        SatFace supportFace1;
        SatFace supportFace2;
        double radius1;
        double radius2;
        double radius1Dv;
        double radius2Dv;
        ToggleOptions.ToggleOption30 side1;
        ToggleOptions.ToggleOption30 side2;
        double offset1;
        double offset2;
        int blendHow;
        SatSurfacePrimitive surfacePrimitive;
        int userDefinedBlendSurfaceSideOfDefiningCurve1;
        int userDefinedBlendSurfaceSideOfDefiningCurve2;

        /// <summary>
        /// convexityStatus holds a position in this table, and both ReadEnum and WriteIdentifier
        /// use it, so reordering the entries changes what stored indices mean.
        /// </summary>
        public readonly static string[] EnumConvexityStatus = new string[] { "unknown", "convex", "concave", "smooth", "G1_big_ruled",
                                            "G1_small_ruled", "smooth_continuation", "smooth_ellipse", "convex_not_unique" };
        public readonly static string[] EnumBlendHow = new string[] { "ff (FLANK_FLANK)", "fs (FLANK_SPINE)", "sf (SPINE_FLANK)", "ss (SPINE_SPINE)" };

        public const string TagName = "ffblend-blend-sys-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            this.convexityStatus = reader.ReadEnum(EnumConvexityStatus);
            // The callback casts to SatFace, so a pointer that resolves to any other non-null
            // entity type throws InvalidCastException when the callback runs.
            reader.RegisterEntity(reader.ReadPointer(), delegate(SatEntity entity) { supportFace1 = (SatFace)entity; });
            reader.RegisterEntity(reader.ReadPointer(), delegate(SatEntity entity) { supportFace2 = (SatFace)entity; });
            this.radius1 = reader.ReadDouble();
            this.radius2 = reader.ReadDouble();
            // Older versions carry no derivative radii or side toggles, so on read they become
            // zero and disabled; WriteFields skips them under the same version test.
            if (reader.Version >= AcisFormat.AcisVersion1_7_Gate24)
            {
                this.radius1Dv = reader.ReadDouble();
                this.radius2Dv = reader.ReadDouble();
                this.side1 = new ToggleOptions.ToggleOption30(reader);
                this.side2 = new ToggleOptions.ToggleOption30(reader);
            }
            else
            {
                this.radius1Dv = 0.0;
                this.radius2Dv = 0.0;
                this.side1 = new ToggleOptions.ToggleOption30(false);
                this.side2 = new ToggleOptions.ToggleOption30(false);
            }
            // This group comes before blendHow in the stream even though its gate is a later
            // version, because field order follows the file layout, not version order.
            if (reader.Version >= AcisFormat.AcisVersion5_0_Gate82)
            {
                this.offset1 = reader.ReadDouble();
                this.offset2 = reader.ReadDouble();
            }
            else
            {
                this.offset1 = 0.0;
                this.offset2 = 0.0;
            }
            if (reader.Version >= AcisFormat.AcisVersion1_8_Gate25)
            {
                this.blendHow = reader.ReadEnum(EnumBlendHow);
            }
            else
            {
                this.blendHow = 0;
            }
            // The surface sits in the middle of the record, between blendHow and the trailing
            // ints, and WriteSurface writes it at the same position.
            this.surfacePrimitive = SatSurfacePrimitive.ReadSurface(reader);
            // There is no else branch, so on older versions these ints keep their current values,
            // which are zero on a fresh instance.
            if (reader.Version >= AcisFormat.AcisVersion5_0_Gate82)
            {
                this.userDefinedBlendSurfaceSideOfDefiningCurve1 = reader.ReadInt();
                this.userDefinedBlendSurfaceSideOfDefiningCurve2 = reader.ReadInt();
            }
        }

        /// <summary>
        /// This must write exactly what ReadFields reads, in the same order and under the same
        /// version tests, or later data in the stream would be misaligned.
        /// </summary>
        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            writer.WriteIdentifier(EnumConvexityStatus, convexityStatus);
            writer.WritePointer(supportFace1);
            writer.WritePointer(supportFace2);
            writer.WriteDouble(radius1);
            writer.WriteDouble(radius2);
            if (writer.Version >= AcisFormat.AcisVersion1_7_Gate24)
            {
                writer.WriteDouble(this.radius1Dv);
                writer.WriteDouble(this.radius2Dv);
                writer.WriteSymbol(this.side1);
                writer.WriteSymbol(this.side2);
            }
            if (writer.Version >= AcisFormat.AcisVersion5_0_Gate82)
            {
                writer.WriteDouble(this.offset1);
                writer.WriteDouble(this.offset2);
            }
            if (writer.Version >= AcisFormat.AcisVersion1_8_Gate25)
            {
                writer.WriteIdentifier(EnumBlendHow, this.blendHow);
            }
            SatSurfacePrimitive.WriteSurface(writer, surfacePrimitive);
            if (writer.Version >= AcisFormat.AcisVersion5_0_Gate82)
            {
                writer.WriteInt(this.userDefinedBlendSurfaceSideOfDefiningCurve1);
                writer.WriteInt(this.userDefinedBlendSurfaceSideOfDefiningCurve2);
            }
        }
    }
}
