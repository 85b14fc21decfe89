namespace QUAVIRA.Cad.IO.Builders
{
	/// <summary>
	/// A part of the model that was read with handles in place of links: once every object of the
	/// file is read, <see cref="ResolveReferences"/> turns the handles into links.
	/// </summary>
	internal interface BuilderBase
	{
		/// <summary>
		/// Resolves the handles kept while reading.
		/// </summary>
		/// <param name="context">The reader that holds every object read, by handle.</param>
		void ResolveReferences( DxfReaderBase context );
	}

	/// <summary>
	/// A step run after every reference of the model is resolved.
	/// </summary>
	internal delegate void PostProcessAction( DxfReaderBase context );
}
