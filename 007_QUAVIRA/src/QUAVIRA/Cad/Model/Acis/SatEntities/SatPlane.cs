using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>Represents a SatPlane object.</summary>
    public class SatPlane : SatSurface
    {
        /// <summary>
        /// The tag of entities of this class.
        /// </summary>
        public const string TagName = "plane-surface";

        /// <see cref="SatEntity.GetTag" />
        public override string GetTag(int version)
        {
            return StringLookup.GetString(49231);
        }

        /// <inheritdoc />
        protected override SatSurfacePrimitive CreateSurfacePrimitive()
        {
            return new SatPlanePrimitive();
        }
    }
}
