namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// The kind of value a DXF group code carries; <see cref="DxfGroupCodeTable"/> maps each code
	/// to one of these and picks its parser, formatter and binary reader and writer by it.
	/// </summary>
	internal enum GroupValueType
	{
		/// <summary>No valid group code.</summary>
		None,
		String,
		/// <summary>A handle written as hexadecimal text (group 5).</summary>
		HandleAsString,
		Double,
		/// <summary>One coordinate of a point; Y and Z follow at the code plus 10 and 20.</summary>
		Point3D,
		UInt16,
		Int16,
		Int32,
		Int64,
		Byte,
		Bool,
		ByteArray,
		Handle,
		ObjectId,
		SoftPointer,
		HardPointer,
		SoftOwner,
		HardOwner,
		/// <summary>Read as text and dropped.</summary>
		EmptyToBeDiscarded
	}
}
