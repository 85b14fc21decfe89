namespace QUAVIRA.Math
{
    /// <summary>
    /// A transformation given by its matrix, which may be worked out when first read.
    /// </summary>
    public interface ITransform4D
    {
        Matrix4D Matrix { get; }
    }
}
