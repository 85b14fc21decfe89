using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// Compares strings ignoring case, in the invariant culture, as the names of table records,
	/// blocks and dictionary entries are compared.
	/// </summary>
	public class CaseInsensitiveStringComparer : IEqualityComparer<string>, IComparer<string>
	{
		/// <summary>
		/// A shared instance.
		/// </summary>
		public static readonly CaseInsensitiveStringComparer Instance = new CaseInsensitiveStringComparer();

		/// <summary>
		/// Tells whether two strings are equal ignoring case.
		/// </summary>
		public bool Equals( string x, string y )
		{
			return string.Equals( x, y, StringComparison.InvariantCultureIgnoreCase );
		}

		/// <summary>
		/// A hash code equal for strings that differ only in case.
		/// </summary>
		public int GetHashCode( string s )
		{
			return s == null ? 0 : s.ToUpperInvariant().GetHashCode();
		}

		/// <summary>
		/// Orders two strings ignoring case.
		/// </summary>
		public int Compare( string x, string y )
		{
			return string.Compare( x, y, StringComparison.InvariantCultureIgnoreCase );
		}
	}
}
