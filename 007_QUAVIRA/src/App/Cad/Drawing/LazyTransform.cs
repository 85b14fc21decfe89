/*
 * Caches the matrix from a MatrixSource, resolving it only on the first Matrix read; nothing in
 * this class sets isDirty back to true, so later source changes are not seen.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	internal class LazyTransform : ITransform4D
    {
        private Matrix4D cachedMatrix;

        private MatrixSource source;

        private bool isDirty = true;

        public Matrix4D Matrix
        {
            get
            {
                if (isDirty)
                {
                    cachedMatrix = source.Resolve();
                    isDirty = false;
                }
                return cachedMatrix;
            }
        }

        public LazyTransform(MatrixSource source)
        {
            this.source = source;
        }
    }
}
