/*
 * Subentity type with no state of its own: streaming uses the inherited SubentityBase ReadFrom and
 * WriteTo, and Clone registers the new object before CopyFrom so cyclic references in the graph
 * reach the same clone.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	internal class BasicSubentity : SubentityBase {
		public BasicSubentity() {
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			BasicSubentity clone = (BasicSubentity)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new BasicSubentity();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			BasicSubentity s = (BasicSubentity)source;
		}
	}
}
