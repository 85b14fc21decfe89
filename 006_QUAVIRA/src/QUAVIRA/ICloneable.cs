namespace QUAVIRA
{
    /// <summary>
    /// An object that makes a copy of itself, typed.
    /// </summary>
    public interface ICloneable<T>
    {
        T Clone();
    }
}
