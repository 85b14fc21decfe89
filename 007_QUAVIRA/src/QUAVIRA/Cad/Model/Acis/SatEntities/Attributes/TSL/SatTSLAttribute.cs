/*
 * Tag-only SatAttribute subclass that adds no fields; GetTag returns TagName for every version.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.TSL
{
    public class SatTSLAttribute : SatAttribute
    {
        public const string TagName = "tsl-attrib";

        public override string GetTag(int version)
        {
            return TagName;
        }
    }
}
