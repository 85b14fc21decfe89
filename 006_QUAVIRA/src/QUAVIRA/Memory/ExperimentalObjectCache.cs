using System;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Memory
{
    /// <summary>
    ///   Cache of arbitrary type, with pooling.
    /// </summary>
    public class ExperimentalObjectCache<T> : QuickList<CacheObject<T>>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="ExperimentalObjectCache{T}" /> class.
        /// </summary>
        public ExperimentalObjectCache(Func<T> create, Action<T> release)
        {
            _create = create;
            _release = release;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="ExperimentalObjectCache{T}" /> class.
        /// </summary>
        public ExperimentalObjectCache(Func<T> create, Action<T> initExisting, Action<T> release)
        {
            _create = create;
            _initExisting = initExisting;
            _release = release;
        }

        /// <summary>
        ///   Gets the number of cached objects that are still in use.
        /// </summary>
        /// <value>The number of cached objects that are still in use.</value>
        public int UsedCount => _usedCount;

        #region Public Methods

        /// <summary>
        ///   Gets an object from the cache or creates an new one.
        /// </summary>
        public CacheObject<T> Get()
        {
            if (Count > 0)
            {
                // Reuses the most recently released wrapper, so the free list behaves as a stack
                // and removal from the end costs nothing to shift.
                CacheObject<T> result = this[Count - 1];
                if (_initExisting != null)
                {
                    // The init callback runs only on reused objects; fresh ones come straight from
                    // the create delegate and are expected to be ready already.
                    _initExisting(result.Value);
                }
                RemoveAt(Count - 1);
                _usedCount++;
                // Marking the wrapper as in use is what lets Release spot a second release of the
                // same wrapper.
                result._is_in_local_use = true;
                return result;
            }
            // A newly created wrapper is handed out without setting the in-use flag here, so
            // passing it to Release throws unless CacheObject marks new instances as in use.
            CacheObject<T> created_object = new CacheObject<T>(_create());
            _usedCount++;
            return created_object;
        }

        /// <summary>
        ///   Release an object back into the cache.
        /// </summary>
        public void Release(CacheObject<T> value)
        {
            // Only wrappers flagged as in use may come back; a second release throws before the
            // callback runs, so the used count is not decremented twice.
            if (!value._is_in_local_use)
            {
                throw new ArgumentException("It looks like you released a cached object multiple times!");
            }
            // The release callback runs before the wrapper rejoins the free list, so a later Get
            // never sees an object that has not been reset.
            _release(value.Value);
            value._is_in_local_use = false;
            _usedCount--;
            Add(value);
        }

        /// <summary>
        ///   Asserts that all objects in the cache have been released.
        /// </summary>
        public void AssertUsedCountIsZero()
        {
            // The count covers only objects handed out and not yet returned; items sitting in the
            // free list do not count.
            if (_usedCount != 0)
            {
                throw new Exception(
                    $"The cache should only be deleted if the contained objects are all released again! There's {_usedCount} left!");
            }
        }

        #endregion

        #region Private Fields

        private readonly Func<T> _create;
        private readonly Action<T> _initExisting;
        private readonly Action<T> _release;
        private int _usedCount;

        #endregion
    }
}
