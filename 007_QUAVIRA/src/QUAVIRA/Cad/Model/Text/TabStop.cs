using System;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A tab stop of a paragraph: where the text after a tab character is placed. Tab stops sort
	/// by position.
	/// </summary>
	internal class TabStop : IComparable<TabStop>
	{
		/// <summary>
		/// How the text that follows a tab is placed against the stop.
		/// </summary>
		internal enum TabKind
		{
			/// <summary>
			/// The text starts at the stop.
			/// </summary>
			TabPos,
			/// <summary>
			/// The text is centred on the stop.
			/// </summary>
			CharCount,
			/// <summary>
			/// The text ends at the stop.
			/// </summary>
			RemainingSpaceToRightEdge,
			/// <summary>
			/// The delimiter character of the text (a decimal point, say) is at the stop; text
			/// without it ends at the stop.
			/// </summary>
			Delimiter
		}

		private readonly TabKind kind_;
		private double position_;
		private char delimiter_ = '.';

		public TabStop( TabKind kind )
		{
			kind_ = kind;
		}

		public TabKind Kind
		{
			get { return kind_; }
		}

		/// <summary>
		/// The distance of the stop from the left edge of the text.
		/// </summary>
		public double Position
		{
			get { return position_; }
			set { position_ = value; }
		}

		/// <summary>
		/// The character that a <see cref="TabKind.Delimiter"/> stop aligns.
		/// </summary>
		public char Delimiter
		{
			get { return delimiter_; }
			set { delimiter_ = value; }
		}

		public int CompareTo( TabStop other )
		{
			return position_.CompareTo( other.position_ );
		}
	}
}
