/*
 * Adds no fields to SatSysAttribute; only GetTag changes, and it returns TagName for every
 * version.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys
{
    public class SatSysBlendAttribute : SatSysAttribute
    {
        public const string TagName = "blend-sys-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }
    }
}
