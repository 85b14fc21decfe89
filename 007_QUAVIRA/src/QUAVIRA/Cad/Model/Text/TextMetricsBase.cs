/*
 * Provides the base for font metrics, turning canonical glyph measurements into drawing units for
 * one text style. The constructor builds a character matrix from the style's height, oblique
 * factor and oblique angle, with Y negated. Subclasses supply the ascent and descent factors and
 * the raw bounds and advance measuring. GetBounds hands the character matrix to the subclass,
 * while GetAdvance maps the raw advances through it. AdjustBounds then fixes measured bounds for
 * leading and trailing whitespace, descent and border width scale.
 */
using System.Collections.Generic ;
using System.Drawing.Drawing2D ;
using QUAVIRA.Collections ;
using QUAVIRA.Math ;
using QUAVIRA.Math.Geometry ;
using QUAVIRA.Text ;
using Point2D = QUAVIRA.Math.Point2D ;

namespace QUAVIRA.Cad.Model.Text
{
	internal abstract class TextMetricsBase : ITextMetrics
	{
		public const double LineSpacingFactor = 1.0 / 3.0 ;

		readonly Matrix2D _charTransformation ;
		private readonly double _charSpacingFactor ;
		private readonly double _widthFactor ;
		private readonly double _fontHeight ;
		private readonly double _metricScale ;
		private readonly bool _isVertical ;

		internal TextMetricsBase(TextStyle style)
		{
			_widthFactor = style.WidthFactor ;
			_fontHeight = style.FixedTextHeight ;
			_metricScale = style.SimplifyBorderWidth ;
			// The X scale is height times the oblique factor; for example, height 2.5, factor 1
			// and angle 0 give constructor arguments (2.5, 0, 0, -2.5).
			double xTransform = _fontHeight * style.ObliqueFactor ;
			double yTransform = xTransform * System.Math.Tan(-style.ObliqueAngle) ;
			_charTransformation = new Matrix2D(xTransform, yTransform, 0, -_fontHeight) ;
			_charSpacingFactor = style.CharacterSpacingFactor ;
			_isVertical = style.IsVertical ;
		}

		protected virtual double SystemFontScale
		{
			get { return 1.0 ; }
		}

		protected abstract double AscentFactor { get ; }
		protected abstract double DescentFactor { get ; }

		public double FontHeight
		{
			get { return _fontHeight ; }
		}

		public double MetricScale
		{
			get { return _metricScale ; }
		}

		public double SystemFontHeight
		{
			get { return FontHeight * SystemFontScale ; }
		}

		public double Ascent
		{
			// For example, height 2.5 with a system font scale of 1 and an ascent factor of 0.8
			// gives an Ascent of 2.0.
			get { return SystemFontHeight * AscentFactor ; }
		}

		public double Descent
		{
			get { return SystemFontHeight * DescentFactor ; }
		}

		public QUAVIRA.Math.Bounds2D GetBoundsDefault(string text)
		{
			return GetBounds(text, _charTransformation, WhiteSpaceHandlingFlags.None, false) ;
		}

		protected abstract Bounds2D GetBounds(string text, Matrix2D transformation,
			WhiteSpaceHandlingFlags whiteSpaceHandling, bool extendToDescent) ;

		public Bounds2D GetBounds(string text, WhiteSpaceHandlingFlags whiteSpaceHandling, bool extendToDescent)
		{
			return GetBounds(text, _charTransformation, whiteSpaceHandling, extendToDescent) ;
		}

		public virtual QUAVIRA.Math.Vector2D GetAdvance(string text, IList<Vector2D> charAdvances)
		{
			Vector2D realAdvance = MeasureAdvance(text, charAdvances) ;
			// The per-char list is transformed in place, so callers get each char's advance in the
			// same units as the total.
			if (charAdvances != null)
			{
				for (var i = 0 ; i < charAdvances.Count ; i++)
					charAdvances[i] = _charTransformation.Transform(charAdvances[i]) ;
			}

			return _charTransformation.Transform(realAdvance) ;
		}

		protected abstract Vector2D MeasureAdvance(string text, IList<Vector2D> charAdvances) ;

		/// <summary>
		/// Text must not be empty, since both its first and its last char are read.
		/// </summary>
		protected internal void AdjustBounds(Bounds2D bounds, string text,
			WhiteSpaceHandlingFlags whiteSpaceHandling, bool extendToDescent, double borderWidthScale = 1.0)
		{
			// Set min to zero or do nothing depending on whether
			// the line starts with whitespace or not.
			if (((whiteSpaceHandling & WhiteSpaceHandlingFlags.IncludeStart) != 0) || !char.IsWhiteSpace(text[0]))
			{
				// Adding the origin makes the bounds start at x = 0, unless leading whitespace is
				// to be dropped.
				bounds.Update(0, 0) ;
			}

			if (((whiteSpaceHandling & WhiteSpaceHandlingFlags.IncludeEnd) != 0) &&
				char.IsWhiteSpace(text[text.Length - 1]))
			{
				// Trailing whitespace has no outline, so the end of the full advance is added to
				// the bounds explicitly.
				Vector2D advance = GetAdvance(text, null) ;
				bounds.Update(advance.X, advance.Y) ;
			}

			// Pulls the bottom down to the font's descent even when no glyph reaches it.
			if (extendToDescent)
				bounds.Min = new QUAVIRA.Math.Point2D(bounds.Min.X, -Descent) ;

			if (MetricScale < 1.0)
			{
				// For example, MetricScale 0.5 with the default borderWidthScale doubles both Y
				// limits; at 1.0 or above the bounds are left alone.
				double adjust = borderWidthScale / MetricScale ;
				bounds.Min = new QUAVIRA.Math.Point2D(bounds.Min.X, bounds.Min.Y * adjust) ;
				bounds.Max = new QUAVIRA.Math.Point2D(bounds.Max.X, bounds.Max.Y * adjust) ;
			}
		}

		public virtual Vector2D LineFeedAdvance
		{
			// For example, height 3 and width factor 1.5 give (0, -(4 + 0.5)) = (0, -4.5).
			get { return new Vector2D(0, -(_fontHeight * (4.0 / 3.0) + LineSpacingFactor * _widthFactor)) ; }
		}

		public virtual QUAVIRA.Math.Matrix2D CharTransformation
		{
			get { return _charTransformation ; }
		}

		public virtual double CharSpacingFactor
		{
			get { return _charSpacingFactor ; }
		}

		public bool IsVertical
		{
			get { return _isVertical ; }
		}
	}
}
