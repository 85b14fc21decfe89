namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The kind of the default lighting of a view (DXF group code 282).
	/// </summary>
	public enum DefaultLightingType : byte
	{
		/// <summary>One distant light.</summary>
		OneDistantLight = 0,
		/// <summary>Two distant lights.</summary>
		TwoDistantLights = 1,
	}
}
