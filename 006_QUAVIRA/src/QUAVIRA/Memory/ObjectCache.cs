#region Using Directives

using System;
using QUAVIRA.Collections.Generic;

#endregion

namespace QUAVIRA.Memory
{
    /// <summary>
    /// Cache of arbitrary type, with pooling.
    /// </summary>
    public class ObjectCache<T> : QuickList<T>
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCache{T}"/> class.
        /// </summary>
        public ObjectCache(Func<T> create, Action<T> release)
        {
            _create = create;
            _release = release;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCache{T}"/> class.
        /// </summary>
        public ObjectCache(Func<T> create, Action<T> initExisting, Action<T> release)
        {
            _create = create;
            _initExisting = initExisting;
            _release = release;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the number of cached objects that are still in use.
        /// </summary>
        /// <value>The number of cached objects that are still in use.</value>
        public int UsedCount
        {
            get { return _usedCount; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets an object from the cache or creates an new one.
        /// </summary>
        public T Get()
        {
            // Entries below the used count are in use and the rest are free, so objects are handed
            // out and taken back strictly in stack order.
            if (_usedCount < Count)
            {
                // For example, with 5 cached objects and 2 in use, this returns slot 2 and makes
                // the used count 3.
                var result = this[_usedCount++];
                if (_initExisting != null)
                {
                    _initExisting(result);
                }
                return result;
            }
            var res = _create();
            _usedCount++;
            // Created objects stay in the list permanently, so the cache only grows to the peak
            // number of objects in use at once.
            Add(res);
            return res;
        }

        /// <summary>
        /// Release an object back into the cache.
        /// </summary>
        public void Release()
        {
            // Always releases the most recently handed-out object, whichever one the caller is
            // actually done with; with nothing in use the index is -1 and the indexer is asked for
            // it.
            _release(this[_usedCount - 1]);
            _usedCount--;
        }

        /// <summary>
        /// Releases the last n objects in use back into the cache.
        /// </summary>
        /// <param name="n">The number of objects to release.</param>
        public void Release(int n)
        {
            // Releases from the top down; for example, with 4 in use and n = 2, slots 3 and 2 are
            // released, leaving 2 in use.
            for (var i = 0; i < n; ++i)
                _release(this[_usedCount - 1 - i]);
            _usedCount -= n;
        }

        /// <summary>
        /// Asserts that all objects in the cache have been released.
        /// </summary>
        public void AssertUsedCountIsZero()
        {
            if (_usedCount != 0)
            {
                throw new Exception($"The cache should only be deleted if the contained objects are all released again! There's {_usedCount} left!");
            }
        }

        #endregion

        #region Private Fields

        private readonly Func<T> _create;
        private readonly Action<T>? _initExisting;
        private readonly Action<T> _release;
        private int _usedCount;

        #endregion
    }
}
