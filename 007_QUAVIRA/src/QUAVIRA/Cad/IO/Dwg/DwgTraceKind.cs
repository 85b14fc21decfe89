namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// The kind of a value that a <see cref="DwgTracer"/> records.
	/// </summary>
	internal enum DwgTraceKind
	{
		Bit,
		BitCode,
		BitDouble,
		BitDoubleWithDefault,
		BitLong,
		BitShort,
		BitShortChecked,
		Byte,
		Bytes,
		CmColor,
		ColorWideBySwitchOff,
		DateTime,
		DS_BINARY_DATA,
		DS_DATA,
		Entity,
		Handle,
		HandleReference,
		MergeValue,
		Padding,
		RawDouble,
		RawInt,
		RawShort,
		RawUInt,
		RawULong,
		RawUShort,
		Record,
		ReferenceHandle,
		SectionNumber,
		SectionSize,
		TextString,
		TimeSpan,
		UInt16,
		VariableTextString
	}
}
