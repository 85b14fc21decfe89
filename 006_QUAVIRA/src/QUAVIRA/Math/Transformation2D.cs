namespace QUAVIRA.Math
{
	/// <summary>
	/// Makes the linear maps of the plane that text layout scales its glyph outlines with.
	/// </summary>
	public static class Transformation2D
	{
		/// <summary>
		/// Scales both axes by <paramref name="factor"/>.
		/// </summary>
		public static Matrix2D Scaling( double factor )
		{
			return new Matrix2D( factor, 0, 0, factor );
		}
	}
}
