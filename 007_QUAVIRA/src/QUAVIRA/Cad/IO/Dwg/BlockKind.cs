namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Where an entity lies, as the two bits of its entity mode tell: in a block whose handle
	/// follows, in paper space or in model space.
	/// </summary>
	internal enum BlockKind : byte
	{
		Unknown,
		Paper,
		Model
	}
}
