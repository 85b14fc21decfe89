using System;
using System.Collections.Generic;

namespace QUAVIRA.Collections.Generic
{
    /// <summary>
    /// A growable list for value-heavy inner loops.
    /// </summary>
    [Serializable]
    public class QuickList<T> : List<T>
    {
        public QuickList()
        {
        }

        public QuickList(int capacity)
            : base(capacity)
        {
        }

        public QuickList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// The items as an array.
        /// </summary>
        public T[] GetBuffer()
        {
            return ToArray();
        }

        /// <summary>
        /// Make room for at least the given number of items.
        /// </summary>
        public void EnsureCapacity(int capacity)
        {
            if (Capacity < capacity)
                Capacity = capacity;
        }
    }
}
