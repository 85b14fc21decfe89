using System;

namespace QUAVIRA.Cad.Model.DataStorage
{
	/// <summary>
	/// The bucket of the data storage that a table's streams go in. The solids' ACIS data lies in
	/// the default bucket, whether it was read from a DWG file (its table), a DXF file (code page
	/// 1252 text) or is asked for as ACIS data.
	/// </summary>
	internal enum DataStorageKey
	{
		Undefined = -1,
		Default = 0,
		Acis = Default,
		Codepage1252 = Default,
		Alternate = 1,
	}

	/// <summary>
	/// The kind of a data storage record (its flags): typed unless <see cref="Untyped"/>, with a
	/// primary or secondary handle when it is exactly <see cref="Primary"/> or
	/// <see cref="Secondary"/>.
	/// </summary>
	[Flags]
	internal enum AttributeKind
	{
		All = 0,
		Primary = 1,
		Untyped = 2,
		Secondary = 8,
		Section0AndHandle = Secondary,
	}

	/// <summary>
	/// The type of a data storage value; the value is the type code the files store, which also
	/// gives its size in bytes (see DwgRecord's table of sizes).
	/// </summary>
	internal enum ValueKind : byte
	{
		Undefined = 0,
		String = 1,
		Bool = 2,
		SByte = 3,
		Int16 = 4,
		Int32 = 5,
		Int64 = 6,
		Byte = 7,
		UInt16 = 8,
		UInt32 = 9,
		Handle = 10,
		Long = Handle,
		Single = 11,
		Double = 12,
		Bytes = 13,
		Stream = 15,
		Binary = Stream,
	}
}
