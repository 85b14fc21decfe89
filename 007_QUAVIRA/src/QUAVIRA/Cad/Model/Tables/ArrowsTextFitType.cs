namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// What moves out of the extension lines when text and arrows don't fit (DIMATFIT).
	/// </summary>
	public enum ArrowsTextFitType : byte
	{
		/// <summary>Text and arrows move outside.</summary>
		MoveTextAndArrows = 0,
		/// <summary>Arrows move first, then text.</summary>
		MoveArrowsFirst = 1,
		/// <summary>Text moves first, then arrows.</summary>
		MoveTextFirst = 2,
		/// <summary>Whichever fits best moves.</summary>
		MoveTextOrArrows = 3,
	}
}
