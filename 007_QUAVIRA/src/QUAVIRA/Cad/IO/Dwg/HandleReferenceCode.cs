namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// The reference code in the high nibble of a DWG handle reference.
	/// </summary>
	internal enum HandleReferenceCode : byte
	{
		None = 0,
		SoftOwnership = 2,
		HardOwnership = 3,
		SoftPointer = 4,
		HardPointer = 5,
		OwnerPlusOne = 6,
		OwnerMinusOne = 8,
		OwnerPlusOffset = 10,
		OwnerMinusOffset = 12
	}
}
