/*
 * Tag-only subclass of SatAttribute: it adds no fields, and GetTag returns TagName for every
 * version.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys
{
    public class SatSysAttribute : SatAttribute
    {
        public const string TagName = "sys-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }
    }
}
