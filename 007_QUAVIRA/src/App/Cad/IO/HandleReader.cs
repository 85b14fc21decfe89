namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Reads the groups (code and value) of a DXF file one at a time; the text and binary group
	/// readers implement it.
	/// </summary>
	internal interface HandleReader
	{
		/// <summary>
		/// Reads the next group, or returns <see cref="GroupValue.Sentinel"/> at the end.
		/// </summary>
		GroupValue ReadGroup( DxfReader reader );

		/// <summary>
		/// Reads the next group, parsing its value as the one of <paramref name="expectedGroupCode"/>.
		/// </summary>
		GroupValue ReadGroup( DxfReader reader, int expectedGroupCode );

		/// <summary>
		/// Reads the next group with the lenient parser (bad handles give null).
		/// </summary>
		GroupValue ReadGroupRaw( DxfReader reader );

		/// <summary>
		/// Releases the underlying reader, closing it when <paramref name="close"/> is true.
		/// </summary>
		void Close( bool close );

		/// <summary>
		/// Where in the file the reader is, for messages.
		/// </summary>
		string Location { get; }
	}
}
