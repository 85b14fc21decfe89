/*
 * Cone surface entity whose geometry is built as a cone primitive and exposed through a typed
 * property.
 */
using System.Diagnostics.CodeAnalysis;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    public class SatCone : SatSurface
    {
        public const string TagName = "cone-surface";

        public override string GetTag(int version)
        {
            return "cone-surface";
        }

        protected override SatSurfacePrimitive CreateSurfacePrimitive()
        {
            return new SatConePrimitive();
        }

        public SatConePrimitive ConePrimitive
        {
            // The cast holds when SurfacePrimitive is the object built by CreateSurfacePrimitive;
            // any other type would throw InvalidCastException.
            get { return (SatConePrimitive)SurfacePrimitive; }
        }
    }
}
