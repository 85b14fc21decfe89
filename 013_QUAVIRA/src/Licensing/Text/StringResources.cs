namespace Licensing.Text
{
	/// <summary>
	/// The licence part's message strings, looked up by id in the one hidden string table of the
	/// assembly, <see cref="StringLookup"/>'s. This build ships no such resource, so the first
	/// lookup fails.
	/// </summary>
	internal static class StringResources
	{
		public static string LookupString(int id)
		{
			return StringLookup.GetString(id);
		}
	}
}
