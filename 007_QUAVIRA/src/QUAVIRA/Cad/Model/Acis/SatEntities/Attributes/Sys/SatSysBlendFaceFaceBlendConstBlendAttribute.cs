/*
 * Differs from the face-face blend attribute only in its tag; the inherited methods read and write
 * every field.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys
{
    public class SatSysBlendFaceFaceBlendConstBlendAttribute : SatSysBlendFaceFaceBlendAttribute
    {
        public const string TagName = "const_blend-ffblend-blend-sys-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }
    }
}
