using System.Collections.Generic;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// Base class for all filter objects.
	/// </summary>
    public abstract class DxfFilter : DxfObject {
        /// <summary>
        /// Dictionary key which maps to the filter objects,
        /// e.g. (model.NamedObjectsDictionary.Entries[DxfFilter.DictKeyFilter]).
        /// </summary>
        public const string DictKeyFilter = "ACAD_FILTER";

        /// <summary>
        /// Every filter subclass inherits this check, so with LayerFiltering off in the header all
        /// of them count as disabled.
        /// </summary>
        internal override bool IsEnabledInHeader(DxfModel model) {
        	return model.Header.LayerFiltering;
        }
        
        /// <summary>
        /// Gets the object type.
        /// </summary>
        public override string ObjectType {
            get {
                // Derived filters report this type name unless they override it.
                return "FILTER";
            }
        }

        /// <summary>
        /// Gets the AcDbClass (DXF subclass marker).
        /// </summary>
        public override string AcClass {
            get {
                return "AcDbFilter";
            }
        }
    }
}
