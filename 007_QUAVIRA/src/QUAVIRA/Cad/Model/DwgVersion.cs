namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The DWG version numbers that classes and proxy objects carry, in the order of the releases;
	/// a Beta value is the development stage just before its release.
	/// </summary>
	public enum DwgVersion : short
	{
		Unknown = -1,
		Dwg0 = 0,
		Dwg1010 = 17,
		Dwg1011 = 18,
		Dwg1012 = 19,
		Dwg1013 = 20,
		Dwg1014 = 21,
		Dwg1015Beta = 22,
		Dwg1015 = 23,
		Dwg1018Beta = 24,
		Dwg1018 = 25,
		Dwg1021Beta = 26,
		Dwg1021 = 27,
		Dwg1024Beta = 28,
		Dwg1024 = 29,
		Dwg1027Beta = 30,
		Dwg1027 = 31,
		Dwg1032Beta = 32,
		Dwg1032 = 33,
		AC1014 = Dwg1014,
		AC1018 = Dwg1018,
		AC1021 = Dwg1021
	}
}
