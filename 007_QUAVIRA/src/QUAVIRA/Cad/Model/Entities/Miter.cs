namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Miter option of a sweep.
	/// </summary>
	public enum Miter
	{
		/// <summary>Default.</summary>
		Default = 0,
		/// <summary>Old.</summary>
		Old = 1,
		/// <summary>New.</summary>
		New = 2,
		/// <summary>Crease.</summary>
		Crease = 3,
		/// <summary>Bend.</summary>
		Bend = 4
	}
}
