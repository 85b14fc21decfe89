/*
 * Wraps a fixed Matrix4D as an ITransform4D; Identity is one shared instance holding
 * Matrix4D.Identity.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	internal class MatrixTransform : ITransform4D
    {
        private Matrix4D matrix;

        public static readonly ITransform4D Identity = new MatrixTransform(Matrix4D.Identity);

        public Matrix4D Matrix => this.matrix;

        public MatrixTransform(Matrix4D matrix)
        {
            this.matrix = matrix;
        }
    }
}
