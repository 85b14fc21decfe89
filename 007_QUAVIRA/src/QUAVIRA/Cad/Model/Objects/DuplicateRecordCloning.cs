namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// What happens to an entry of a dictionary whose name is already taken when records are
	/// copied into a drawing (DXF group code 281).
	/// </summary>
	public enum DuplicateRecordCloning : byte
	{
		/// <summary>Not applicable.</summary>
		NotApplicable = 0,
		/// <summary>The existing record is kept.</summary>
		KeepExisting = 1,
		/// <summary>The clone replaces the existing record.</summary>
		UseClone = 2,
		/// <summary>The clone gets the name prefixed with the external reference and a '$'.</summary>
		XrefPrefixName = 3,
		/// <summary>The clone gets the name prefixed.</summary>
		PrefixName = 4,
		/// <summary>The clone's name is made unique.</summary>
		UnmangleName = 5,
	}
}
