namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// How the lamp color of a light is given.
	/// </summary>
	public enum LampColorType
	{
		/// <summary>Kelvin.</summary>
		Kelvin = 0,
		/// <summary>Preset.</summary>
		Preset = 1
	}
}
