namespace QUAVIRA.Memory
{
    /// <summary>
    /// An object handed out by <see cref="ExperimentalObjectCache{T}"/>, with the flag that tells
    /// whether it is out of the cache.
    /// </summary>
    public class CacheObject<T>
    {
        /// <summary>
        /// A new wrapper is handed out at once, so it starts in use.
        /// </summary>
        public CacheObject(T value)
        {
            Value = value;
            _is_in_local_use = true;
        }

        public readonly T Value;

        internal bool _is_in_local_use;
    }
}
