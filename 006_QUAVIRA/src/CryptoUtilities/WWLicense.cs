/// <summary>
/// Where the library finds its installed license. No license is installed with this build, so
/// there is none to return and every license check refuses.
/// </summary>
internal static class WWLicense
{
	public static byte[] GetLicense()
	{
		return null;
	}
}
