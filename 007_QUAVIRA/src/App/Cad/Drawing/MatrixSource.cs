using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Gives a matrix when it is first needed (a <see cref="LazyTransform"/> reads it once).
	/// </summary>
	internal interface MatrixSource
	{
		/// <summary>
		/// Computes the matrix.
		/// </summary>
		Matrix4D Resolve();
	}
}
