using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatTorus.
    /// </summary>
    public class SatTorus : SatSurface
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            // The tag does not depend on the version.
            return StringLookup.GetString(49583);
        }

        /// <summary>
        /// Creates the surface primitive.
        /// </summary>
        /// <returns></returns>
        protected override SatSurfacePrimitive CreateSurfacePrimitive()
        {
            // SatSurface.ReadFields calls this factory, so torus records get a SatTorusPrimitive.
            return new SatTorusPrimitive();
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "torus-surface";

        #endregion
    }
}
