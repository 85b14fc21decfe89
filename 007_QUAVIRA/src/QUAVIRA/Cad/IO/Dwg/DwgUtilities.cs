/*
 * Conversion helpers for the DWG code: mapping versions both ways between DxfVersion and
 * DwgVersion, converting line weights to and from a small index, testing a byte range for zeros,
 * and a four-entry lookup. SaveModel writes AppInfo through a binary stream set up for Dxf21 with
 * UTF-16 text.
 */
using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg;

internal static class DwgUtilities
{
	private static readonly ushort[] lookupTable = new ushort[] { 42392, 33025, 15556, 33889 };

	public static void SaveModel(AppInfo appInfo, Stream stream, Encoding encoding)
	{
		DwgBinaryStream binaryStream = DwgBinaryStream.Create(stream, DxfVersion.Dxf21, Encoding.Unicode);
		DwgWriter3.WriteAppInfoData(appInfo, binaryStream);
	}

	/// <summary>
	/// Returns true for a zero length. It stops at the first non-zero byte, and a range past the
	/// end of the array throws.
	/// </summary>
	public static bool IsZeroRange(byte[] bytes, ulong offset, ulong length)
	{
		bool result = true;
		for (ulong end = offset + length; offset < end; offset++)
		{
			if (bytes[offset] != 0)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Indices are offset by 3, so only 3 to 6 are valid. Any other value throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static ushort GetLookupValue(int index)
	{
		return lookupTable[index - 3];
	}

	/// <summary>
	/// Every supported DxfVersion maps to its non-beta DwgVersion. Any other value, including
	/// Unknown, throws NotSupportedException.
	/// </summary>
	public static DwgVersion ToDwgVersion(DxfVersion dxfVersion)
	{
		DwgVersion result = DwgVersion.Unknown;
		switch (dxfVersion)
		{
		case DxfVersion.Dxf10:
			result = DwgVersion.Dwg1010;
			break;
		case DxfVersion.Dxf10PlusUnofficial:
			result = DwgVersion.Dwg1011;
			break;
		case DxfVersion.Dxf12:
			result = DwgVersion.Dwg1012;
			break;
		case DxfVersion.Dxf13:
			result = DwgVersion.Dwg1013;
			break;
		case DxfVersion.Dxf14:
			result = DwgVersion.Dwg1014;
			break;
		case DxfVersion.Dxf15:
			result = DwgVersion.Dwg1015;
			break;
		case DxfVersion.Dxf18:
			result = DwgVersion.Dwg1018;
			break;
		case DxfVersion.Dxf21:
			result = DwgVersion.Dwg1021;
			break;
		case DxfVersion.Dxf24:
			result = DwgVersion.Dwg1024;
			break;
		case DxfVersion.Dxf27:
			result = DwgVersion.Dwg1027;
			break;
		case DxfVersion.Dxf32:
			result = DwgVersion.Dwg1032;
			break;
		default:
			throw new NotSupportedException(StringLookup.GetString(84649) + dxfVersion.ToString() + StringLookup.GetString(90775));
		}
		return result;
	}

	public static DxfVersion ToDxfVersion(DwgVersion dwgVersion)
	{
		DxfVersion result = DxfVersion.Unknown;
		// Beta and release variants map to the same DxfVersion, so converting Dwg1018Beta and back
		// gives Dwg1018.
		switch (dwgVersion)
		{
		case DwgVersion.Dwg1010:
			result = DxfVersion.Dxf10;
			break;
		case DwgVersion.Dwg1011:
			result = DxfVersion.Dxf10PlusUnofficial;
			break;
		case DwgVersion.Dwg1012:
			result = DxfVersion.Dxf12;
			break;
		case DwgVersion.Dwg1013:
			result = DxfVersion.Dxf13;
			break;
		case DwgVersion.Dwg1014:
			result = DxfVersion.Dxf14;
			break;
		case DwgVersion.Dwg1015Beta:
		case DwgVersion.Dwg1015:
			result = DxfVersion.Dxf15;
			break;
		case DwgVersion.Dwg1018Beta:
		case DwgVersion.Dwg1018:
			result = DxfVersion.Dxf18;
			break;
		case DwgVersion.Dwg1021Beta:
		case DwgVersion.Dwg1021:
			result = DxfVersion.Dxf21;
			break;
		case DwgVersion.Dwg1024Beta:
		case DwgVersion.Dwg1024:
			result = DxfVersion.Dxf24;
			break;
		case DwgVersion.Dwg1027Beta:
		case DwgVersion.Dwg1027:
			result = DxfVersion.Dxf27;
			break;
		case DwgVersion.Dwg1032Beta:
		case DwgVersion.Dwg1032:
			result = DxfVersion.Dxf32;
			break;
		default:
			throw new NotSupportedException(StringLookup.GetString(90773) + dwgVersion.ToString() + StringLookup.GetString(90753));
		}
		return result;
	}

	/// <summary>
	/// -1, -2 and -3 get the fixed indices 29, 30 and 31. Other weights are looked up in
	/// sizeBuckets, where the last matching position wins. A weight that is not found gives index
	/// 0.
	/// </summary>
	public static byte ToLineWeightIndex(short lineWeight)
	{
		byte b = 0;
		switch (lineWeight)
		{
		case -2:
			b = 30;
			break;
		case -1:
			b = 29;
			break;
		case -3:
			b = 31;
			break;
		default:
			for (int i = 0; i < DwgConstants.sizeBuckets.Length; i++)
			{
				if (lineWeight == DwgConstants.sizeBuckets[i])
				{
					b = (byte)i;
				}
			}
			break;
		}
		return b;
	}

	public static short FromLineWeightIndex(short index)
	{
		// Both 28 and 29 map back to -1, so -1 round-trips through 29. Indices outside sizeBuckets
		// that have no special case give -3.
		return index switch
		{
			30 => -2, 
			28 => -1, 
			29 => -1, 
			31 => -3, 
			_ => (index >= 0 && index < DwgConstants.sizeBuckets.Length) ? DwgConstants.sizeBuckets[index] : (short)(-3), 
		};
	}
}
