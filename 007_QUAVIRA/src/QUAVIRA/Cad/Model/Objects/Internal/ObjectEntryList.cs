/*
 * A List of ObjectEntry items with the standard constructors: empty, with a starting capacity, or
 * filled from a sequence.
 */
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects.Internal {
    internal class ObjectEntryList : List<ObjectEntry> {
        public ObjectEntryList() {
        }

        public ObjectEntryList(int capacity)
            : base(capacity) {
        }

        public ObjectEntryList(IEnumerable<ObjectEntry> collection)
            : base(collection) {
        }
    }
}
