/*
 * Pairs a handle number with an optional reference type, both settable after construction.
 */
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Utility class to hold onto a reference (object specifcation).
	/// </summary>
	internal class HandleReference
	{
		private ReferenceType? referenceType;
		private ulong handle;

		public HandleReference( ReferenceType? refType, ulong refHandle )
		{
			this.referenceType = refType;
			this.handle = refHandle;
		}

		public ReferenceType? ReferenceType
		{
			get
			{
				return referenceType;
			}
			set
			{
				referenceType = value;
			}
		}

		public ulong Handle
		{
			get
			{
				return handle;
			}
			set
			{
				handle = value;
			}
		}

		public override string ToString()
		{
			// The handle is formatted with a looked-up format string; a null reference type adds
			// nothing to the result.
			string text = handle.ToString( global::StringLookup.GetString(77835) );
			return referenceType + global::StringLookup.GetString(77833) + text;
		}
	}
}
