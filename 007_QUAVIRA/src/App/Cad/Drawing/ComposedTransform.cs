/*
 * Produces a matrix by multiplying the base transform's current matrix by a fixed local matrix,
 * re-reading the base on every Resolve call.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	internal class ComposedTransform : MatrixSource
    {
        private ITransform4D baseTransform;

        private Matrix4D localMatrix;

        public Matrix4D Resolve()
        {
            return baseTransform.Matrix * localMatrix;
        }

        public ComposedTransform(ITransform4D baseTransform, in Matrix4D localMatrix)
        {
            this.baseTransform = baseTransform;
            this.localMatrix = localMatrix;
        }
    }
}
