namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// An entry of a <see cref="DxfDictionary"/>: a name and the object stored under it.
	/// </summary>
	public interface IDictionaryEntry
	{
		/// <summary>
		/// Gets the name of the entry.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the object stored under the name.
		/// </summary>
		DxfObject Value { get; }

		/// <summary>
		/// Gets whether the dictionary owns the object hard (DXF group code 360), rather than soft
		/// (350).
		/// </summary>
		bool ValueReferenceIsHard { get; }
	}
}
