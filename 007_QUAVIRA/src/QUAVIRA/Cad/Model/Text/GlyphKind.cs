namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// Stored as a byte, so it can hold at most 256 members.
	/// </summary>
	internal enum GlyphKind : byte
	{
		Kind00,
		Kind01,
		Kind02,
		Kind03,
		Kind04,
		Kind05,
		Kind06,
		Kind07,
		Kind08,
		Kind09,
		Kind10,
		Kind11,
		Kind12,
		Kind13,
		Kind14,
		Kind15,
		Kind16,
		Kind17,
		Kind18,
		Kind19,
		Kind20,
		Kind21,
		Kind22,
		Kind23,
		Kind24,
		Kind25,
		Kind26,
		Kind27,
		Kind28,
		Kind29,
		Kind30,
		Kind31,
		Kind32,
		Kind33,
		Kind34,
		Kind35,
		Kind36,
		Kind37,
		Kind38
	}
}
