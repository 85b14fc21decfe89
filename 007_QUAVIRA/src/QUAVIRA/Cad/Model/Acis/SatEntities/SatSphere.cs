using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatSphere.
    /// </summary>
    public class SatSphere : SatSurface
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            // The tag is the same for every version.
            return StringLookup.GetString(58643);
        }

        /// <summary>
        /// Creates the surface primitive.
        /// </summary>
        /// <returns></returns>
        protected override SatSurfacePrimitive CreateSurfacePrimitive()
        {
            // SatSurface.ReadFields calls this factory, so reading a sphere record creates and
            // fills a SatSpherePrimitive.
            return new SatSpherePrimitive();
        }

        /// <summary>
        /// Gets the sphere primitive.
        /// </summary>
        /// <value>The sphere primitive.</value>
        public SatSpherePrimitive SpherePrimitive
        {
            // Null until ReadFields has run on an unvisited entity. The cast holds because this
            // class's factory only creates SatSpherePrimitive.
            get { return (SatSpherePrimitive) SurfacePrimitive; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "sphere-surface";

        #endregion
    }
}
