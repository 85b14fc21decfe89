/*
 * Base for surface entities. After the common graphical-entity fields, reading builds a primitive
 * through the overridable CreateSurfacePrimitive and lets it read its own parameters, while
 * writing asks the stored primitive to write them. When IsVisited is set, both steps are skipped.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatSurface.
    /// </summary>
    public abstract class SatSurface : SatGraphicalEntity
    {
        #region Methods

        internal override void ReadFields(SatReaderBase r)
        {
            base.ReadFields(r);
            if (!IsVisited)
            {
                // A new primitive replaces any earlier one on every unvisited read, and subclasses
                // choose its concrete type.
                m_SurfacePrimitive = CreateSurfacePrimitive();
                m_SurfacePrimitive.ReadParameters(r);
            }
        }

        internal override void WriteFields(SatWriterBase w)
        {
            base.WriteFields(w);
            if (!IsVisited)
            {
                // Relies on m_SurfacePrimitive having been set, either by an earlier read or
                // otherwise.
                m_SurfacePrimitive.WriteParameters(w);
            }
        }

        /// <summary>
        /// Creates the surface primitive.
        /// </summary>
        /// <returns></returns>
        protected virtual SatSurfacePrimitive CreateSurfacePrimitive()
        {
            // Default used when a subclass does not override this; it yields the plain primitive
            // type.
            return new SatSurfacePrimitive();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the surface primitive.
        /// </summary>
        /// <value>The surface primitive.</value>
        public SatSurfacePrimitive SurfacePrimitive
        {
            // Stays null until ReadFields has run on an unvisited entity.
            get { return m_SurfacePrimitive; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "surface";

        #endregion

        #region Fields

        private SatSurfacePrimitive m_SurfacePrimitive;

        #endregion
    }
}
