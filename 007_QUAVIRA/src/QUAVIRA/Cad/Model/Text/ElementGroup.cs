using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A piece of text in one style, laid out as one run of glyphs. A group holding just a tab
	/// character stands for the tab.
	/// </summary>
	internal class ElementGroup : ITextElement
	{
		/// <summary>
		/// No elements: what an element that cannot be split returns.
		/// </summary>
		internal static readonly ITextElement[] Empty = new ITextElement[0];

		private readonly string text_;
		private readonly TextStyle style_;
		private Vector2D offset_;

		public ElementGroup( string text, TextStyle style )
		{
			text_ = text;
			style_ = style;
		}

		public string Text
		{
			get { return text_; }
		}

		public Vector2D Offset
		{
			get { return offset_; }
			set { offset_ = value; }
		}

		public TextStyle Parent
		{
			get { return style_; }
		}

		/// <summary>
		/// Whether the text has ink: a character that is not white space.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				foreach ( char c in text_ )
				{
					if ( !char.IsWhiteSpace( c ) )
						return true;
				}
				return false;
			}
		}

		private ITextMetrics Metrics
		{
			get { return style_.Font.Metrics; }
		}

		/// <summary>
		/// The bounds of the laid-out text; white space counts as the context says, or wholly when
		/// the whole layout box is asked for.
		/// </summary>
		public Bounds2D GetBounds( LayoutContext context, TextLayoutState state )
		{
			WhiteSpaceHandlingFlags flags = state != null && state.Phase == BoundsMode.Bounds
				? WhiteSpaceHandlingFlags.IncludeAll
				: context.WhiteSpaceFlags;
			Bounds2D bounds = new Bounds2D();
			if ( text_.Length == 0 )
				return bounds;
			Bounds2D local = Metrics.GetBounds( text_, flags, false );
			if ( local.Initialized )
			{
				bounds.Update( local.Min.X + offset_.X, local.Min.Y + offset_.Y );
				bounds.Update( local.Max.X + offset_.X, local.Max.Y + offset_.Y );
			}
			return bounds;
		}

		public void Translate( LayoutContext context, ref Vector2D position, double width, double height )
		{
			offset_ = position;
			if ( text_.Length > 0 )
				position += Metrics.GetAdvance( text_, null );
		}

		/// <summary>
		/// Splits the text at a break that the context's resolver finds, the last one whose first
		/// part ends before <paramref name="maxX"/>, or else the first one. Returns the two parts
		/// (the first keeps this offset), or no part when the text cannot break.
		/// </summary>
		public ITextElement[] Split( LayoutContext context, double startX, double maxX )
		{
			ITokenParser resolver = context.Resolver;
			int index = text_.Length;
			Pair<string, string> firstFound = null;
			while ( index > 0 )
			{
				Pair<string, string> parts = resolver.ReadOpenTag( text_, ref index );
				if ( parts == null || index < 0 || parts.First.Length == 0 )
					break;
				firstFound = parts;
				Bounds2D bounds = Metrics.GetBounds( parts.First, WhiteSpaceHandlingFlags.None, false );
				if ( !bounds.Initialized || offset_.X + bounds.Max.X <= maxX )
					return Create( parts );
			}
			return firstFound != null ? Create( firstFound ) : Empty;
		}

		private ITextElement[] Create( Pair<string, string> parts )
		{
			ElementGroup first = new ElementGroup( parts.First, style_ );
			first.offset_ = offset_;
			return new ITextElement[] { first, new ElementGroup( parts.Second, style_ ) };
		}

		/// <summary>
		/// Adds the words of this text (each with the spaces after it) to
		/// <paramref name="elements"/> as groups of their own, so that justifying a line can widen
		/// the gaps between words.
		/// </summary>
		public void Flatten( List<ITextElement> elements )
		{
			int start = 0;
			for ( int i = 1; i <= text_.Length; i++ )
			{
				if ( i == text_.Length || ( text_[i - 1] == ' ' && text_[i] != ' ' ) )
				{
					ElementGroup word = new ElementGroup( text_.Substring( start, i - start ), style_ );
					word.offset_ = offset_;
					elements.Add( word );
					start = i;
				}
			}
		}

		/// <summary>
		/// Where the first <paramref name="character"/> of the text starts, or null when the text
		/// holds none.
		/// </summary>
		public Vector2D? FindCharPosition( LayoutContext context, char character )
		{
			int index = text_.IndexOf( character );
			if ( index < 0 )
				return null;
			if ( index == 0 )
				return offset_;
			return offset_ + Metrics.GetAdvance( text_.Substring( 0, index ), null );
		}

		/// <summary>
		/// Adds the text as one chunk placed at its offset; a tab adds nothing.
		/// </summary>
		public void CollectChunks( LayoutContext context, ICollection<TextChunk> chunks, Matrix4D transform )
		{
			if ( text_.Length == 0 || text_ == "\t" )
				return;
			ILayoutedText layouted = style_.Font.GetText( text_, style_.Color, false );
			chunks.Add( new TextChunk( layouted, transform * Transformation4D.Translation( offset_.X, offset_.Y, 0.0 ) ) );
		}

		public override string ToString()
		{
			return text_;
		}
	}
}
