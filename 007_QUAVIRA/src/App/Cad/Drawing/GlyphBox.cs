/*
 * Describes one glyph's box relative to an origin point: the box reaches ascent above the origin,
 * descent below it and width to its right. Derived points give its top, bottom and far corner, and
 * ExtendBounds adds the box to a bounds object. Only Origin can change after construction.
 */
namespace QUAVIRA.Cad.Drawing
{
	internal class GlyphBox
	{
		public GlyphBox(QUAVIRA.Drawing.ArgbColor color, bool isVisible, QUAVIRA.Math.Point2D origin, double ascent, double descent, double width)
		{
			this.color = color;
			this.isVisible = isVisible;
			this.origin = origin;
			this.ascent = ascent;
			this.descent = descent;
			this.width = width;
		}

		public QUAVIRA.Drawing.ArgbColor Color
		{
			get
			{
				return color;
			}
		}

		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
		}

		public QUAVIRA.Math.Point2D Origin
		{
			get
			{
				return origin;
			}
			set
			{
				origin = value;
			}
		}

		public double Ascent
		{
			get
			{
				return ascent;
			}
		}

		public double Descent
		{
			get
			{
				return descent;
			}
		}

		public double Width
		{
			get
			{
				return width;
			}
		}

		public QUAVIRA.Math.Point2D TopPoint
		{
			get
			{
				return origin + new QUAVIRA.Math.Vector2D(0.0, ascent);
			}
		}

		public QUAVIRA.Math.Point2D BottomPoint
		{
			get
			{
				// Descent is subtracted, so a positive descent lies below the origin; with origin
				// (2, 0) and descent 1 this gives (2, -1).
				return origin - new QUAVIRA.Math.Vector2D(0.0, descent);
			}
		}

		public QUAVIRA.Math.Point2D CornerPoint
		{
			get
			{
				// With origin (2, 0), width 4 and ascent 3 this gives (6, 3).
				return origin + new QUAVIRA.Math.Vector2D(width, ascent);
			}
		}

		/// <summary>
		/// BottomPoint and CornerPoint are opposite corners, so updating with both covers the whole
		/// box, e.g. from (2, -1) to (6, 3).
		/// </summary>
		public void ExtendBounds(QUAVIRA.Math.Bounds2D bounds)
		{
			bounds.Update(BottomPoint);
			bounds.Update(CornerPoint);
		}

		private readonly QUAVIRA.Drawing.ArgbColor color;

		private readonly bool isVisible;

		private QUAVIRA.Math.Point2D origin;

		private readonly double ascent;

		private readonly double descent;

		private readonly double width;
	}
}
