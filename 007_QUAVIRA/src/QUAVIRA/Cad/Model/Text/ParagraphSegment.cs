namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A part of a paragraph line laid out under one paragraph format, whose tab stops its tabs go
	/// to: the text of a paragraph from its start, from a change of format, or from an opening brace.
	/// </summary>
	internal class ParagraphSegment : GlyphRun
	{
		private readonly ParagraphFormat format_;

		public ParagraphSegment( ParagraphFormat format, TextStyle style ) : base( style )
		{
			format_ = format;
		}

		protected override GlyphRun CreateClone( bool consumeDescentAbove )
		{
			return new ParagraphSegment( format_, _shxTextStyle );
		}

		protected override TabStop[] TabStops
		{
			get { return format_.TabStops; }
		}
	}
}
