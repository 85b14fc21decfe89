namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Shape of a photometric light.
	/// </summary>
	public enum ExtendedLightShape
	{
		/// <summary>Linear.</summary>
		Linear = 0,
		/// <summary>Rectangle.</summary>
		Rectangle = 1,
		/// <summary>Disk.</summary>
		Disk = 2,
		/// <summary>Cylinder.</summary>
		Cylinder = 3,
		/// <summary>Sphere.</summary>
		Sphere = 4
	}
}
