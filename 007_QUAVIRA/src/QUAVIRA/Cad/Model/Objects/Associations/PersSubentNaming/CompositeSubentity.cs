/*
 * Subentity that adds a group list, two composite names and a flags word after its base data.
 * ReadFrom and WriteTo visit them in the same fixed order, base first and flags last, and a change
 * on one side must be matched on the other to keep streams readable.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	internal class CompositeSubentity : AnchoredSubent {
		private uint _flags;

		public CompositeSubentity() {
		}

		public override IGraphCloneable Clone(CloneContext cloneContext) {
			CompositeSubentity clone = (CompositeSubentity)cloneContext.GetExistingClone(this);
			if (clone == null) {
				clone = new CompositeSubentity();
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		public override void CopyFrom(SubentityBase source, CloneContext cloneContext) {
			base.CopyFrom(source, cloneContext);
			CompositeSubentity s = (CompositeSubentity)source;
			// The members created by the field initializers are replaced by clones here, so the
			// clone shares none of them with the source.
			_groups = (SubentGroupList)cloneContext.Clone(s._groups);
			_firstName = (CompositeSubentName)cloneContext.Clone(s._firstName);
			_secondName = (CompositeSubentName)cloneContext.Clone(s._secondName);
			_flags = s._flags;
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader) {
			base.ReadFrom(data, reader);
			// The members are filled in place, so reading assumes they are still the fresh empty
			// instances from the field initializers.
			_groups.ReadFrom(data, reader);
			_firstName.ReadFrom(data, reader);
			_secondName.ReadFrom(data, reader);
			_flags = reader.ReadCount();
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer) {
			base.WriteTo(data, writer);
			_groups.WriteTo(data, writer);
			_firstName.WriteTo(data, writer);
			_secondName.WriteTo(data, writer);
			writer.WriteCount(_flags);
		}

		private SubentGroupList _groups = new SubentGroupList();
		private CompositeSubentName _firstName = new CompositeSubentName();
		private CompositeSubentName _secondName = new CompositeSubentName();
	}
}
