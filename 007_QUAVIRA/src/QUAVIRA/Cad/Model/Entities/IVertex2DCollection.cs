namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// An indexed collection of 2D vertices.
	/// </summary>
	public interface IVertex2DCollection
	{
		/// <summary>
		/// Number of vertices.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Gets the vertex at <paramref name="index"/>.
		/// </summary>
		IVertex2D GetIVertex2D( int index );
	}
}
