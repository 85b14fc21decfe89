/*
 * Keeps a list of glyph boxes and works over all of them together: finding the highest top and
 * lowest bottom, building combined bounds and moving every box by one offset.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Drawing
{
	using Math = System.Math;
	internal class GlyphBoxList
	{
		public List<GlyphBox> Boxes
		{
			get
			{
				return boxes;
			}
		}

		public double MaxTop
		{
			get
			{
				// Starting at 0 means the result is never below 0, and an empty list gives 0.
				double a = 0.0;
				foreach (GlyphBox current in this.boxes)
				{
					a = Math.Max(a, current.TopPoint.Y);
				}
				return a;
			}
		}

		public double MinBottom
		{
			get
			{
				// Starting at 0 means the result is never above 0, and an empty list gives 0.
				double a = 0.0;
				foreach (GlyphBox current in this.boxes)
				{
					a = Math.Min(a, current.BottomPoint.Y);
				}
				return a;
			}
		}

		public void ExtendBounds(QUAVIRA.Math.Bounds2D bounds)
		{
			foreach (GlyphBox current in boxes)
			{
				current.ExtendBounds(bounds);
			}
		}

		public QUAVIRA.Math.Bounds2D GetBounds()
		{
			QUAVIRA.Math.Bounds2D a = new();
			ExtendBounds(a);
			return a;
		}

		public void Translate(QUAVIRA.Math.Vector2D offset)
		{
			foreach (GlyphBox current in boxes)
			{
				current.Origin += offset;
			}
		}

		private readonly List<GlyphBox> boxes = [];
	}
}
