using System.Collections.Generic;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// DXF object holding a list of embedded fields.
	/// </summary>
    public class DxfFieldList : DxfObject {
        /// <summary>
        /// Gets the embedded fields.
        /// </summary>
        public IList<DxfField> Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Gets or sets whether the list may be cached (the flag after the field count in a DWG
        /// file).
        /// </summary>
        public bool IsCacheable {
            get {
                return isCacheable;
            }
            set {
                isCacheable = value;
            }
        }

        internal bool IsActive {
            get {
                return isEmbedded;
            }
            set {
                isEmbedded = value;
            }
        }

        /// <summary>
        /// Gets the object type.
        /// </summary>
        public override string ObjectType {
            get {
                return "FIELDLIST";
            }
        }

        /// <summary>
        /// Gets the AcDbClass (DXF subclass marker).
        /// </summary>
        public override string AcClass {
            get {
                return "AcDbFieldList";
            }
        }

        /// <summary>
        /// Calls visitor.Visit(this);
        /// </summary>
        /// <param name="visitor">Visitor.</param>
        public override void Accept(IObjectVisitor visitor) {
            visitor.Visit(this);
        }

        internal override bool IsEnabledInHeader(DxfModel model) {
        	return model.Header.SupportsFieldList;
        }

        /// <summary>
        /// Returns the clone of this object, creating it if it does not exist yet.
        /// </summary>
        /// <param name="cloneContext"></param>
        public override IGraphCloneable Clone(CloneContext cloneContext) {
            // Registering the clone before CopyFrom means any reference back to this object met
            // while copying resolves to this same clone, so cyclic graphs neither recurse forever
            // nor get duplicated.
            DxfFieldList clone = (DxfFieldList)cloneContext.GetExistingClone(this);
            if (clone == null) {
                clone = new DxfFieldList();
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }

        /// <summary>
        /// Copies all 'owned' properties and fields from source to this object.
        /// </summary>
        /// <param name="from">The object to copy from.</param>
        /// <param name="cloneContext"></param>
        public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext) {
            base.CopyFrom(from, cloneContext);
            DxfFieldList source = (DxfFieldList)from;
            // Within one model the same field objects are shared by reference; across models each
            // field is cloned through the context so the copy points at objects of the target
            // model.
            if (cloneContext.SourceModel == cloneContext.TargetModel) {
                fields.AddRange(source.fields);
            } else {
                // We need deep copying:
                List<DxfField> deepCopies = new List<DxfField>();
                foreach (DxfField field in source.fields) {
                    DxfField clonedField = (DxfField)field.Clone(cloneContext);
                    deepCopies.Add(clonedField);
                }
                // The copies are built in a separate list first, so if cloning a field throws, the
                // existing fields stay untouched.
                fields.Clear();
                fields.AddRange(deepCopies);
            }
            isEmbedded = source.isEmbedded;
            isCacheable = source.isCacheable;
        }

        internal override DxfClass GetOrCreateDxfClass(DxfModel model) {
        	// Reuses a class already registered under the prefixed DXF name and adds one only when
        	// absent, so repeated calls register it once.
        	return model.Classes.GetClassWithDxfName(ObjectType) ?? model.Classes.AddClass(AcClass, ObjectType, DwgVersion.Dwg1018, 0, ProxyFlags.CloningAllowed | ProxyFlags.DisablesProxyWarningDialog);
        }

        private DxfHandledObjectCollection<DxfField> fields =
            new DxfHandledObjectCollection<DxfField>(null);
        private bool isEmbedded;
        private bool isCacheable;
    }
}
