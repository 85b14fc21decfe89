namespace QUAVIRA.Memory
{
    /// <summary>
    /// Hands out objects for reuse and takes them back.
    /// </summary>
    public interface IMemoryManager
    {
        T Get<T>() where T : new();

        void Return<T>(T o);
    }
}
