using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwf
{
	/// <summary>
	/// The version of a DWF file: its major number times 100 plus its minor number, so versions
	/// compare in the order they came out ("(DWF V06.00)" is 600).
	/// </summary>
	internal enum DwfVersion : ushort
	{
		V_6_0 = 600
	}

	/// <summary>
	/// Reads the integers and points of the binary opcodes, 16 or 32 bits wide.
	/// </summary>
	internal interface DwfOpcodeReader
	{
		int ReadInt();

		uint ReadUInt();

		Point2D ReadPoint();
	}
}

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// The flags byte of a DWF text options opcode.
	/// </summary>
	[System.Flags]
	internal enum DwfTextFlags : byte
	{
		None = 0,
		/// <summary>The width factor is given in the wide (32-bit) form.</summary>
		HasWideWidthFactor = 1
	}

	/// <summary>
	/// Named messages of the readers, looked up by name in the assembly's "Strings" resource as a
	/// resource designer class does. This build ships no such resource, so a lookup fails.
	/// </summary>
	internal static class Strings
	{
		private static readonly System.Resources.ResourceManager resources =
			new System.Resources.ResourceManager( typeof( Strings ).FullName, typeof( Strings ).Assembly );

		internal static string ExpectedEndingCurlyBrace
		{
			get { return resources.GetString( nameof( ExpectedEndingCurlyBrace ) ); }
		}

		internal static string ErrorReadingDwfToken
		{
			get { return resources.GetString( nameof( ErrorReadingDwfToken ) ); }
		}

		internal static string DxfUnexpectedGroupCode
		{
			get { return resources.GetString( nameof( DxfUnexpectedGroupCode ) ); }
		}

		internal static string DxfUnexpectedGroupCodeValue
		{
			get { return resources.GetString( nameof( DxfUnexpectedGroupCodeValue ) ); }
		}

		internal static string DxfFileLineNumber
		{
			get { return resources.GetString( nameof( DxfFileLineNumber ) ); }
		}

		internal static string DefaultControlPointDescription
		{
			get { return resources.GetString( nameof( DefaultControlPointDescription ) ); }
		}

		internal static string LengthFieldLabel
		{
			get { return resources.GetString( nameof( LengthFieldLabel ) ); }
		}
	}
}
