/*
 * Lays out one line of text as a glyph run that also handles line spacing and justification.
 * LayoutLine lays out the base run and takes the largest ascent, descent and line-feed advance
 * over its entries, or the style's values when there are none. It then sets the next line's origin
 * to this origin plus the line feed scaled by the spacing factor. With AtLeast spacing, the line
 * and the next origin move further down when measured text extends past that ascent and descent.
 * Justify flattens element groups and spreads the leftover width evenly over the gaps between
 * elements.
 */
using System.Collections.Generic ;
using System.Drawing ;
using System.Drawing.Drawing2D ;
using QUAVIRA.Cad.Model.Entities ;
using QUAVIRA.Math ;

namespace QUAVIRA.Cad.Model.Text
{
	internal class SpacedTextLine : GlyphRun
	{
		private double _spacingFactor ;
		private readonly LineSpacingStyle _lineSpacingStyle ;

		public SpacedTextLine(double spacingFactor, LineSpacingStyle lineSpacingStyle, TextStyle shxTextStyle)
			: base(shxTextStyle)
		{
			_spacingFactor = spacingFactor ;
			_lineSpacingStyle = lineSpacingStyle ;
		}

		protected override GlyphRun CreateClone(bool consumeDescentAbove)
		{
			// The clone copies the spacing factor, spacing style and text style but none of the
			// laid-out texts; consumeDescentAbove is not used.
			return new SpacedTextLine(_spacingFactor, _lineSpacingStyle, _shxTextStyle) ;
		}

		internal double SpacingFactor
		{
			get { return _spacingFactor ; }
			set { _spacingFactor = value ; }
		}

		public void AdvanceBy(Vector2D advance)
		{
			Origin += advance ;
		}

		public void AdvanceByX(double xAdvance)
		{
			Origin += new Vector2D(xAdvance, 0) ;
		}

		public void Justify(LayoutContext context, double left, double right, double lineFeedFactor)
		{
			var groupTexts = new List<ITextElement>() ;
			foreach (ITextElement entry in _texts)
			{
				var group = entry as ElementGroup ;
				if (group != null)
					group.Flatten(groupTexts) ;
				else
					groupTexts.Add(entry) ;
			}

			// There is one gap fewer than there are elements, so 5 elements share the slack over 4
			// gaps.
			int intervalsLeft = groupTexts.Count - 1 ;

			Vector2D origin = Origin ;
			foreach (ITextElement entry in groupTexts)
				entry.Translate(context, ref origin, 0, lineFeedFactor) ;

			double usedWidth = origin.X - Origin.X ;
			double availableWidth = right - left ;
			// For example, available 100, used 80 and 4 gaps give 5 per gap.
			Vector2D intervalAdjust = new QUAVIRA.Math.Vector2D((availableWidth - usedWidth) / intervalsLeft, 0) ;

			// If adjustment will increase width
			if (intervalAdjust.X > 0)
			{
				// Flattened elements replace _texts only when there is slack; a line wider than
				// the space keeps its groups unchanged.
				_texts.Clear() ;
				_texts.AddRange(groupTexts) ;

				// Then adjust the advances
				Vector2D adjust = intervalAdjust ;
				// Element i shifts by i gaps, so with 5 per gap the second element moves 5 and the
				// third 10, while the first stays put.
				for (var i = 1 ; i < _texts.Count ; ++i)
				{
					_texts[i].Offset += adjust ;
					adjust += intervalAdjust ;
				}
			}
		}

		public override Bounds2D LayoutText(LayoutContext context, TextLayoutState state)
		{
			var extents = base.LayoutText(context, state) ;
			// An empty line still gets extents one text height tall at its origin, so it takes up
			// vertical space.
			if (!extents.Initialized)
			{
				extents.Update(Origin.X, Origin.Y) ;
				extents.Update(Origin.X, Origin.Y + _shxTextStyle.FixedTextHeight) ;
			}
			else
			{
				// Stretches the extents to cover Origin.Y up to Origin.Y plus FixedTextHeight at
				// the left edge, keeping any measured extent beyond that.
				extents.Update(extents.Min.X, Origin.Y) ;
				extents.Update(extents.Min.X, Origin.Y + _shxTextStyle.FixedTextHeight) ;
			}
			return extents ;
		}

		public override void LayoutLine(LayoutContext context, ref Vector2D origin, double descentAbove,
			double lineFeedFactor)
		{
			base.LayoutLine(context, ref origin, descentAbove, lineFeedFactor) ;

			double maxAscent ;
			double maxDescent ;
			var maxLineFeed = Vector2D.Zero ;
			if (_texts.Count > 0)
			{
				maxAscent = 0 ;
				maxDescent = 0 ;
				foreach (var entry in _texts)
				{
					TextStyle style = entry.Parent ;
					maxAscent = System.Math.Max(maxAscent, style.Font.Metrics.Ascent) ;
					maxDescent = System.Math.Max(maxDescent, style.Font.Metrics.Descent) ;
					Vector2D entryLineFeedAdvance = style.Font.Metrics.LineFeedAdvance ;
					// The largest magnitude wins on each axis and keeps its sign, so -1.5 beats
					// 1.2 on Y.
					if (System.Math.Abs(entryLineFeedAdvance.X) > System.Math.Abs(maxLineFeed.X))
						maxLineFeed.X = entryLineFeedAdvance.X ;
					if (System.Math.Abs(entryLineFeedAdvance.Y) > System.Math.Abs(maxLineFeed.Y))
						maxLineFeed.Y = entryLineFeedAdvance.Y ;
				}
			}
			else
			{
				maxAscent = _shxTextStyle.Font.Metrics.Ascent ;
				maxDescent = _shxTextStyle.Font.Metrics.Descent ;
				maxLineFeed = _shxTextStyle.Font.Metrics.LineFeedAdvance ;
			}

			if (_lineSpacingStyle == LineSpacingStyle.AtLeast)
			{
				Bounds2D extents = LayoutText(context, null) ;
				double measuredOriginY = Origin.Y ;
				// This is negative when the measured top rises above Origin.Y plus maxAscent, and
				// the line then moves down by that amount.
				double descendingBelow = maxAscent - extents.Corner2.Y + Origin.Y ;
				if (descendingBelow < 0)
					Origin += new Vector2D(0, descendingBelow) ;

				// The next origin is computed from the possibly shifted Origin, so that shift
				// carries over to the following line.
				origin = Origin + (maxLineFeed * _spacingFactor) ;
				// Uses the Y from before the shift: if the text's bottom falls below
				// measuredOriginY minus maxDescent, the next line moves down further by the
				// excess.
				double descendingAbove = maxDescent - measuredOriginY + extents.Corner1.Y ;
				if (descendingAbove < 0)
					origin.Y += descendingAbove ;
			}
			else
				origin = Origin + (maxLineFeed * _spacingFactor) ;
		}
	}
}
