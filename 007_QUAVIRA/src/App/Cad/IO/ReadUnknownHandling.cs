namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// What the reader does with an entity of a class it does not know.
	/// </summary>
	public enum ReadUnknownEntityHandling
	{
		/// <summary>The entity is read past and left out of the model.</summary>
		Ignore,
		/// <summary>The entity is kept as a proxy entity with its data.</summary>
		ConvertToProxy
	}

	/// <summary>
	/// What the reader does with an object of a class it does not know.
	/// </summary>
	public enum ReadUnknownObjectHandling
	{
		/// <summary>The object is read past and left out of the model.</summary>
		Ignore,
		/// <summary>The object is kept as a proxy object with its data.</summary>
		ConvertToProxy
	}
}
