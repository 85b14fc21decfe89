/*
 * Subentity type registered second, so its type id is 2; it adds no fields, and its copy passes
 * everything to the SubentNamingBase copy.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	internal class TypedSubentity : SubentNamingBase {
		public TypedSubentity() {
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			TypedSubentity clone = (TypedSubentity)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new TypedSubentity();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			TypedSubentity s = (TypedSubentity)source;
		}
	}
}
