using System;

/// <summary>
/// Constants of this build.
/// </summary>
internal static class WWConstants
{
	/// <summary>
	/// The release date of this build: an offline license that expires before it does not cover
	/// this build.
	/// </summary>
	public static readonly DateTime ReleaseDate = new DateTime(2026, 8, 1);
}
