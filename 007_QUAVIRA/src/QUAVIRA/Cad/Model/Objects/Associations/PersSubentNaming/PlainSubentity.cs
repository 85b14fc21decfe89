/*
 * Subentity type with no state beyond SubentityBase; it is first in the default registry, so its
 * type id is 1, and it streams through the inherited ReadFrom and WriteTo.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	internal class PlainSubentity : SubentityBase {
		public PlainSubentity() {
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			PlainSubentity clone = (PlainSubentity)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new PlainSubentity();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			PlainSubentity s = (PlainSubentity)source;
		}
	}
}
