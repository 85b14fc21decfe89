namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Direction of a leader hook line relative to the horizontal direction.
	/// </summary>
	public enum HookLineDirection
	{
		/// <summary>Opposite.</summary>
		Opposite = 0,
		/// <summary>Same.</summary>
		Same = 1
	}
}
