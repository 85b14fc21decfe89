using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A row of text elements laid out one after the other from an origin; a tab element moves the
	/// elements after it to the next tab stop. It is a single-line text, and the base of the lines
	/// of a paragraph (<see cref="SpacedTextLine"/>) and of their segments (<see cref="ParagraphSegment"/>).
	/// </summary>
	/// <remarks>
	/// Elements are placed at absolute layout positions, and tab stops are distances from X = 0,
	/// the left edge of the text. Moving <see cref="Origin"/> moves every element with it.
	/// </remarks>
	internal class GlyphRun : ITextElement
	{
		/// <summary>
		/// Where no tab stop is set, tabs stop every this many text heights.
		/// </summary>
		public const double DefaultTabStopSpacing = 4.0;

		protected readonly List<ITextElement> _texts = new List<ITextElement>();
		protected readonly TextStyle _shxTextStyle;
		private Vector2D origin_;

		public GlyphRun( TextStyle style )
		{
			_shxTextStyle = style;
		}

		/// <summary>
		/// Returns an empty run like this one, to take a part of it when it is split.
		/// </summary>
		protected virtual GlyphRun CreateClone( bool consumeDescentAbove )
		{
			return new GlyphRun( _shxTextStyle );
		}

		/// <summary>
		/// The tab stops of the text; none by default.
		/// </summary>
		protected virtual TabStop[] TabStops
		{
			get { return ParagraphFormat.NoTabStops; }
		}

		/// <summary>
		/// The elements, in order.
		/// </summary>
		public IList<ITextElement> Spans
		{
			get { return _texts; }
		}

		/// <summary>
		/// Where the run starts; setting it moves every element by the same amount.
		/// </summary>
		public Vector2D Origin
		{
			get { return origin_; }
			set
			{
				Vector2D delta = value - origin_;
				origin_ = value;
				foreach ( ITextElement element in _texts )
					element.Offset += delta;
			}
		}

		public Vector2D Offset
		{
			get { return Origin; }
			set { Origin = value; }
		}

		public TextStyle Parent
		{
			get { return _shxTextStyle; }
		}

		public bool IsVisible
		{
			get
			{
				foreach ( ITextElement element in _texts )
				{
					if ( element.IsVisible )
						return true;
				}
				return false;
			}
		}

		public void Add( ITextElement element )
		{
			_texts.Add( element );
		}

		public void Translate( LayoutContext context, ref Vector2D position, double width, double height )
		{
			LayoutLine( context, ref position, width, height );
		}

		/// <summary>
		/// Lays the elements out from <paramref name="origin"/> and moves it to the end of the run.
		/// </summary>
		/// <param name="descentAbove">When positive, the position of one more tab stop: the left
		/// indent that the first tab of a hanging first line goes to.</param>
		public virtual void LayoutLine( LayoutContext context, ref Vector2D origin, double descentAbove,
			double lineFeedFactor )
		{
			origin_ = origin;
			Vector2D pen = origin;
			int i = 0;
			while ( i < _texts.Count )
			{
				if ( !IsTab( _texts[i] ) )
				{
					_texts[i].Translate( context, ref pen, descentAbove, lineFeedFactor );
					i++;
					continue;
				}
				// The elements up to the next tab are measured where they would start, then placed
				// against the next stop.
				_texts[i].Offset = pen;
				int end = i + 1;
				while ( end < _texts.Count && !IsTab( _texts[end] ) )
					end++;
				Vector2D measure = pen;
				for ( int k = i + 1; k < end; k++ )
					_texts[k].Translate( context, ref measure, descentAbove, lineFeedFactor );
				double width = measure.X - pen.X;
				TabStop stop = GetNextTabStop( pen.X, descentAbove );
				double x = stop.Position;
				switch ( stop.Kind )
				{
					case TabStop.TabKind.CharCount:
						x -= 0.5 * width;
						break;
					case TabStop.TabKind.RemainingSpaceToRightEdge:
						x -= width;
						break;
					case TabStop.TabKind.Delimiter:
						Vector2D? delimiter = FindCharPosition( context, stop.Delimiter, i + 1, end );
						x -= delimiter.HasValue ? delimiter.Value.X - pen.X : width;
						break;
				}
				// Text never moves back over what stands before the tab.
				pen = new Vector2D( System.Math.Max( x, pen.X ), pen.Y );
				for ( int k = i + 1; k < end; k++ )
					_texts[k].Translate( context, ref pen, descentAbove, lineFeedFactor );
				i = end;
			}
			origin = pen;
		}

		private static bool IsTab( ITextElement element )
		{
			ElementGroup group = element as ElementGroup;
			return group != null && group.Text == "\t";
		}

		/// <summary>
		/// The first stop to the right of <paramref name="x"/>: a set stop, the hanging indent, or
		/// else the next multiple of <see cref="DefaultTabStopSpacing"/> text heights.
		/// </summary>
		private TabStop GetNextTabStop( double x, double indentStop )
		{
			const double epsilon = 1e-9;
			TabStop result = null;
			if ( indentStop > x + epsilon )
			{
				result = new TabStop( TabStop.TabKind.TabPos );
				result.Position = indentStop;
			}
			foreach ( TabStop stop in TabStops )
			{
				if ( stop.Position > x + epsilon )
				{
					if ( result == null || stop.Position < result.Position )
						result = stop;
					break;
				}
			}
			if ( result == null )
			{
				double spacing = DefaultTabStopSpacing * _shxTextStyle.FixedTextHeight;
				result = new TabStop( TabStop.TabKind.TabPos );
				result.Position = ( System.Math.Floor( ( x + epsilon ) / spacing ) + 1 ) * spacing;
			}
			return result;
		}

		/// <summary>
		/// The union of the bounds of the elements as they are laid out.
		/// </summary>
		public virtual Bounds2D LayoutText( LayoutContext context, TextLayoutState state )
		{
			Bounds2D bounds = new Bounds2D();
			foreach ( ITextElement element in _texts )
			{
				Bounds2D elementBounds = element.GetBounds( context, state );
				if ( elementBounds.Initialized )
					bounds.Update( elementBounds );
			}
			return bounds;
		}

		public Bounds2D GetBounds( LayoutContext context, TextLayoutState state )
		{
			return LayoutText( context, state );
		}

		/// <summary>
		/// Splits the run where it first crosses <paramref name="maxX"/>: inside the element that
		/// crosses it when that element can break so that its first part fits (or when it is the
		/// first element), else before that element. Returns the two runs, or this run alone when
		/// it cannot break.
		/// </summary>
		public ITextElement[] Split( LayoutContext context, double startX, double maxX )
		{
			for ( int i = 0; i < _texts.Count; i++ )
			{
				Bounds2D bounds = _texts[i].GetBounds( context, null );
				if ( !bounds.Initialized || bounds.Max.X <= maxX )
					continue;
				ITextElement[] parts = _texts[i].Split( context, startX, maxX );
				bool splitInside = parts.Length == 2 && ( i == 0 || FitsBefore( context, parts[0], maxX ) );
				if ( !splitInside && i == 0 )
					return new ITextElement[] { this };
				GlyphRun first = CreateClone( false );
				GlyphRun second = CreateClone( true );
				first.origin_ = origin_;
				for ( int k = 0; k < i; k++ )
					first._texts.Add( _texts[k] );
				if ( splitInside )
				{
					first._texts.Add( parts[0] );
					second._texts.Add( parts[1] );
				}
				else
					second._texts.Add( _texts[i] );
				for ( int k = i + 1; k < _texts.Count; k++ )
					second._texts.Add( _texts[k] );
				return new ITextElement[] { first, second };
			}
			return new ITextElement[] { this };
		}

		private static bool FitsBefore( LayoutContext context, ITextElement part, double maxX )
		{
			Bounds2D bounds = part.GetBounds( context, null );
			return !bounds.Initialized || bounds.Max.X <= maxX;
		}

		public Vector2D? FindCharPosition( LayoutContext context, char character )
		{
			return FindCharPosition( context, character, 0, _texts.Count );
		}

		private Vector2D? FindCharPosition( LayoutContext context, char character, int start, int end )
		{
			for ( int i = start; i < end; i++ )
			{
				Vector2D? position = _texts[i].FindCharPosition( context, character );
				if ( position.HasValue )
					return position;
			}
			return null;
		}

		public void CollectChunks( LayoutContext context, ICollection<TextChunk> chunks, Matrix4D transform )
		{
			foreach ( ITextElement element in _texts )
				element.CollectChunks( context, chunks, transform );
		}
	}
}
