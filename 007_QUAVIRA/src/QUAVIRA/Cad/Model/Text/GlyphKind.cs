namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// The line-break class of a character: whether a line may break before or after it. Stored as
	/// a byte, so it can hold at most 256 members; a character that the line-break table does not
	/// list is XX.
	/// </summary>
	internal enum GlyphKind : byte
	{
		XX,
		BA,
		WS,
		ControlCharX,
		ParameterWS,
		NonIndentedNewLine,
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
