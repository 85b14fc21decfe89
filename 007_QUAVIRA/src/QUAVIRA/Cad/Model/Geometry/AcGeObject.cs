/*
 * Base for geometry objects: subclasses must implement Clone, and the base CopyFrom copies
 * nothing.
 */
using QUAVIRA;

namespace QUAVIRA.Cad.Model.Geometry
{
	public abstract class AcGeObject : IGraphCloneable
	{
		public abstract IGraphCloneable Clone(CloneContext cloneContext);

		public virtual void CopyFrom(AcGeObject from, CloneContext cloneContext)
		{
		}
	}
}
