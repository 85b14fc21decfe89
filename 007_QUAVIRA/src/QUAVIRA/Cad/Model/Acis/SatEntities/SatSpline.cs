using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatSpline.
    /// </summary>
    public class SatSpline : SatSurface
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
            return StringLookup.GetString(58628);
        }

        /// <summary>
        /// Creates the surface primitive.
        /// </summary>
        /// <returns></returns>
        protected override SatSurfacePrimitive CreateSurfacePrimitive()
        {
            // SatSurface.ReadFields calls this factory, so spline records get a SatSplinePrimitive
            // to read their parameters.
            return new SatSplinePrimitive();
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "spline-surface";

        #endregion
    }
}
