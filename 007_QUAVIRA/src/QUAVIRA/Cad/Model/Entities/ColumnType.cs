namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Column type of multiline text.
	/// </summary>
	public enum ColumnType
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>No columns.</summary>
		NoColumns = 0,
		/// <summary>Static columns.</summary>
		StaticColumns = 1,
		/// <summary>Dynamic columns.</summary>
		DynamicColumns = 2
	}
}
