namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Writes DXF groups; the text and binary group writers implement it.
	/// </summary>
	internal interface TagWriter
	{
		void WriteGroup( GroupValue group );

		/// <summary>
		/// Writes the group with its own code and its value formatted as for <paramref name="groupCode"/>.
		/// </summary>
		void WriteGroup( int groupCode, GroupValue group );

		/// <summary>
		/// Writes a 16-bit value.
		/// </summary>
		void WriteInt16( GroupValue group );

		/// <summary>
		/// Writes a 16-bit value as unsigned.
		/// </summary>
		void WriteUInt16( GroupValue group );

		void WriteString( GroupValue group );

		void Flush();

		void Close();
	}
}
