namespace QUAVIRA.Math
{
    /// <summary>
    /// A value that can be interpolated linearly towards another of its kind: parameter 0 gives
    /// this value, 1 gives other.
    /// </summary>
    public interface IInterpolatable<T>
    {
        T Interpolate(T other, double parameter);
    }
}
