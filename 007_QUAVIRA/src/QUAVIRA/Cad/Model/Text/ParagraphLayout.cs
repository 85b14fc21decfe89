using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>Text line</summary>
	internal class ParagraphLayout : ITextElement
	{
		/// <summary>
		/// Create a line
		/// </summary>
		/// <param name="s">Style</param>
		/// <param name="lss">One-and-a-half spaced?</param>
		/// <param name="spaceFactor">Space needed for line feed advance (on top of Ascent and Descent)?</param>
		/// <param name="ft">Font (needed to determine line feed advance)</param>
		public ParagraphLayout(ParagraphFormat s, double spaceFactor, LineSpacingStyle lss, TextStyle ft)
		{
			format = s;
			this.spaceFactor = spaceFactor;
			lineSpacingStyle = lss;
			style = ft;
		}

		public void StartLine(TextStyle ft)
		{
			// A new line takes the paragraph's current spacing factor and ends any open brace
			// segment.
			lines.Add(currentLine = new SpacedTextLine(format.LineSpacing, lineSpacingStyle, ft));
			segment = null;
		}

		/// <summary>
		/// Start a segment on the current line.
		/// </summary>
		/// <param name="ft">Font</param>
		public void StartSegment(TextStyle ft)
		{
			SpacedTextLine l = GetCurrentLine(ft);
			segment = new ParagraphSegment(format, ft);
			// While a segment is open, later items are added to that segment and not directly to
			// the line.
			l.Add(segment);
		}

		/// <summary>Add text.</summary>
		public void AddText(string ch, TextStyle ft)
		{
			AddItem(new ElementGroup(ch, ft), ft);
		}

		/// <summary>
		/// Add a glyph (or group of glyphs), to be retrieved when further
		/// layouting the line.
		/// </summary>
		public void AddItem(ITextElement f, TextStyle ft)
		{
			if (segment != null)
			{
				segment.Add(f);
				return;
			}
			GetCurrentLine(ft).Add(f);
		}

		/// <summary>Get style</summary>
		public ParagraphFormat Format
		{
			get
			{
				return format;
			}
		}

		public void SetFormat(ParagraphFormat o, TextStyle ft)
		{
			format = o;
			// A format change also changes the spacing factor of the current line, creating the
			// line if there is none.
			GetCurrentLine(ft).SpacingFactor = o.LineSpacing;
		}

		/// <summary>Get/set location</summary>
		public Vector2D Position
		{
			get
			{
				return position;
			}
			set
			{
				// Moving the paragraph shifts every line it holds by the same amount, so the lines
				// keep their layout.
				Vector2D delta = value - position;
				position = value;
				foreach (SpacedTextLine l in lines)
					l.Origin += delta;
			}
		}

		/// <summary>Get the text size in which the text style was originally defined</summary>
		public TextStyle Style
		{
			get
			{
				return style;
			}
		}

		/// <summary>The paragraph's position.</summary>
		public Vector2D Offset
		{
			get
			{
				return Position;
			}
			set
			{
				Position = value;
			}
		}

		/// <summary>The style the paragraph was started in.</summary>
		public TextStyle Parent
		{
			get
			{
				return style;
			}
		}

		/// <summary>Whether any line holds ink.</summary>
		public bool IsVisible
		{
			get
			{
				foreach (SpacedTextLine l in lines)
					if (l.IsVisible)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Bounding box; grows as more characters are contained and can be considered
		/// depending on <paramref name="bh"/>.
		/// </summary>
		public Bounds2D GetBounds(LayoutContext bh, TextLayoutState ctxt)
		{
			Bounds2D res = new Bounds2D();
			if (lines.Count == 0)
				return res;
			bool firstElem = true;
			foreach (SpacedTextLine l in lines)
			{
				Bounds2D boundsElem = l.GetBounds(bh, ctxt);
				if ((bh.WhiteSpaceFlags & WhiteSpaceHandlingFlags.IncludeStart) != 0)
				{
					// With a width limit, whitespace at the start extends to the paragraph's left
					// edge; without one, to the indent before the text.
					if (bh.AvailableWidth != 0)
						boundsElem.Min = new Point2D(position.X, boundsElem.Min.Y);
					else
					{
						double size = format.LeftIndent;
						if (firstElem)
						{
							firstElem = false;
							size += format.FirstLineIndent;
						}
						boundsElem.Min -= new Vector2D(size, 0);
						// This keeps Min no greater than Max when a line is narrower than its
						// indent.
						if (boundsElem.Min.X > boundsElem.Max.X)
							boundsElem.Max = new Point2D(boundsElem.Min.X, boundsElem.Max.Y);
					}
				}
				if ((bh.WhiteSpaceFlags & WhiteSpaceHandlingFlags.IncludeEnd) != 0 && bh.AvailableWidth != 0)
					boundsElem.Max = new Point2D(position.X + bh.AvailableWidth - format.RightIndent, boundsElem.Max.Y);

				// Bounds for first and last line.
				if (ctxt != null)
				{
					if (ctxt.FirstBounds == null)
					{
						ctxt.FirstBounds = boundsElem;
						ctxt.FirstOffset = ctxt.PendingOffset;
					}
					ctxt.LastBounds = boundsElem;
					ctxt.LastOffset = ctxt.PendingOffset;
					// Offset left pending by a line is given to that line only, so the next line
					// starts from zero.
					ctxt.PendingOffset = 0; // eaten space is reset (when layouted on proper line)
				}

				res.Update(boundsElem);
			}
			if ((bh.WhiteSpaceFlags & WhiteSpaceHandlingFlags.IncludeEnd) != 0)
				res.Update(res.Max + new Vector2D(format.RightIndent, 0));
			return res;
		}

		/// <summary>
		/// Do layout.
		/// </summary>
		/// <param name="p">Position</param>
		public void Translate(LayoutContext bh, ref Vector2D p, double indentSpace, double textHeightMultiplier)
		{
			if (lines.Count == 0)
				return;

			// Make a new list with elements we'll lay out ourselves.
			List<SpacedTextLine> newList = new List<SpacedTextLine>();

			position = p;
			p = p + new Vector2D(0, -format.SpaceBefore);

			double maxX = bh.AvailableWidth;
			bool maxXisUsed = maxX > 0;
			// jw is the absolute x of the right edge after the right indent; 0 means no width
			// limit, e.g. position 10, width 100 and right indent 5 give 105.
			double jw = maxXisUsed ? maxX - format.RightIndent + position.X : 0;
			bool firstElem = true;
			foreach (SpacedTextLine l in lines)
			{
				SpacedTextLine newLine = l;
				do
				{
					double indent = position.X + format.LeftIndent;
					double origIndent = indent;
					double indentSpace1 = 0;
					if (firstElem)
					{
						firstElem = false;
						indent += format.FirstLineIndent;
						// With a hanging first line, the left indent is passed as tab space for
						// that line.
						if (format.FirstLineIndent < 0 && format.LeftIndent > 0)
							indentSpace1 = format.LeftIndent;
					}
					Vector2D p2 = new Vector2D(indent, p.Y);
					Vector2D orig = p2;
					newLine.LayoutLine(bh, ref p2, indentSpace1, textHeightMultiplier);

					// Figure out what is at the end of the line now that we've formatted it.
					Bounds2D bounds = newLine.GetBounds(bh, null);
					// A line wider than the space from its indent to the right edge is split, and
					// its remainder loops again as a new line.
					if (maxXisUsed && bounds.Delta.X > jw - indent)
					{
						// We need to break the line.
						ITextElement[] newLines = newLine.Split(bh, origIndent, jw);
						switch (newLines.Length)
						{
							case 0:
								newList.Add(newLine);
								newLine = null;
								break;

							case 1:
								newList.Add(newLine);
								newLine = null;
								break;

							case 2:
								// The first part is laid out again from the line start, because
								// the split changes its contents.
								p2 = orig;
								newLine = (SpacedTextLine)(object) newLines[0];
								newLine.LayoutLine(bh, ref p2, indentSpace1, textHeightMultiplier);
								newList.Add(newLine);
								newLine = (SpacedTextLine)(object) newLines[1];
								break;

							default:
								newList.Add(newLine);
								newLine = null;
								break;
						}
					}
					else
					{
						// We are good.
						newList.Add(newLine);
						newLine = null;
					}

					// We may return a smaller line than we asked for.
					p = p + (p2 - orig);
				}
				while (newLine != null); // We may have more stuff to add to this line.
			}
			// The list is replaced only when breaking added lines.
			if (newList.Count > lines.Count)
				lines = newList;

			// Now, align all sub-lines.
			firstElem = true;
			// Lines are aligned by their bounds including leading whitespace, and the previous
			// flags are put back afterwards.
			WhiteSpaceHandlingFlags savedFlags = bh.SwapWhiteSpaceFlags(WhiteSpaceHandlingFlags.IncludeStart);
			foreach (SpacedTextLine l in lines)
			{
				double indent = position.X + format.LeftIndent;
				if (firstElem)
				{
					firstElem = false;
					indent += format.FirstLineIndent;
				}
				Bounds2D b = l.GetBounds(bh, null);
				switch (format.Justification)
				{
					case LineBreakKind.Left:
						l.AdvanceByX(indent - b.Corner1.X);
						break;
					case LineBreakKind.Centre:
						l.AdvanceByX(0.5*(jw + indent) - b.Center.X);
						break;
					case LineBreakKind.Right:
						l.AdvanceByX(jw - b.Corner2.X);
						break;
					case LineBreakKind.Justified:
						// Do not justify the last line.
						if (l != lines[lines.Count - 1])
							l.Justify(bh, indent, jw, textHeightMultiplier);
						break;
					case LineBreakKind.Distributed:
						break;
				}
			}
			bh.SwapWhiteSpaceFlags(savedFlags);
            p = p + new Vector2D(0, -format.SpaceAfter);

            if (bh.ColumnsData != null && bh.ColumnsData.ColumnType != ColumnType.NoColumns && lines.Count > 0) {
                int columnCount = bh.ColumnsData.Columns.Count;
                // There is nothing to do when already in the last column.
                if (bh.ColumnIndex < columnCount - 1) {
                    if (isFlowing) {
                        bh.AdvanceColumn();
                        Vector2D delta = new Vector2D(bh.AvailableWidth + bh.ColumnsData.Gutter, -lines[0].Origin.Y);
                        p = ShiftLines(p, 0, delta);
                        bh.SavedWidth = Double.NaN;
                    }
                    if (bh.ColumnIndex < columnCount - 1) {
                        double columnWidth = bh.AvailableWidth + bh.ColumnsData.Gutter;
                        TextLayoutState ctxt = new TextLayoutState { Phase = BoundsMode.Bounds };
                        double z;
                        if (Double.IsNaN(bh.SavedWidth)) {
                            Bounds2D bounds = lines[0].GetBounds(bh, ctxt);
                            // SavedWidth is used here as a height: the top of the first line above
                            // zero, used as the column's top margin.
                            bh.SavedWidth = bounds.Max.Y > 0 ? bounds.Max.Y : 0;
                        }
                        // z is the lowest y that still fits in the column, and a line reaching it
                        // moves to the next column.
                        z = -bh.AvailableHeight + bh.SavedWidth;
                        for (int i = 0; i < lines.Count; i++) {
                            SpacedTextLine l = lines[i];
                            Bounds2D bounds = l.GetBounds(bh, ctxt);
                            if (bounds.Min.Y <= z) {
                                // The line and all lines after it move one column width to the
                                // right and up by the line's y, so the line starts at the top of
                                // the column.
                                Vector2D delta = new Vector2D(columnWidth, -l.Origin.Y);
                                p = ShiftLines(p, i, delta);

                                bh.AdvanceColumn();
                                // Once the last column is reached, the remaining lines stay there
                                // even when they overflow.
                                if (bh.ColumnIndex >= bh.ColumnsData.Columns.Count - 1)
                                    break;

                                double d = bounds.Max.Y + delta.Y;
                                bh.SavedWidth = d > 0 ? d : 0;
                                z = -bh.AvailableHeight + bh.SavedWidth;
                            }
                        }
                    }
                }
            }
        }

        private Vector2D ShiftLines(Vector2D p, int i, Vector2D delta)
        {
            p += delta;
            for (int j = i; j < lines.Count; j++)
                lines[j].AdvanceBy(delta);
            return p;
        }

		public bool AllowsWrap
		{
			get
			{
				return false;
			}
		}

		public double Width
		{
			get
			{
				// For this element Width returns the spacing factor, not a measured width.
				return spaceFactor;
			}
		}

		public LineSpacingStyle LineSpacingStyle
		{
			get
			{
				return lineSpacingStyle;
			}
		}

        public bool IsFlowing {
            get {
                return isFlowing;
            }
            set {
                isFlowing = value;
            }
        }

		public ITextElement[] Split(LayoutContext bh, double startX, double maxX)
		{
			// A paragraph is never split by an enclosing line.
			return ElementGroup.Empty;
		}

		public Vector2D? FindCharPosition(LayoutContext bh, char ch)
		{
			return null;
		}

		public void CollectChunks(LayoutContext bh, ICollection<TextChunk> ch, Matrix4D m)
		{
			foreach (SpacedTextLine l in lines)
				l.CollectChunks(bh, ch, m);
		}

		/// <summary>
		/// Returns true iff this contains nothing, or just one empty line.
		/// </summary>
		public bool IsEmpty()
		{
			bool res = false;
			if (lines.Count == 0)
				res = true;
			else if (lines.Count == 1 && lines[0].Spans.Count == 0)
				res = true;
			return res;
		}

		/// <summary>
		/// Returns true iff this contains actual stuff.
		/// </summary>
		public bool HasLines
		{
			get
			{
				return lines.Count > 0;
			}
		}

		/// <summary>
		/// Need to create new glyph container if we haven't done so.
		/// </summary>
		private SpacedTextLine GetCurrentLine(TextStyle ft)
		{
			if (currentLine == null)
				StartLine(ft);
			return currentLine;
		}

		List<SpacedTextLine> lines = new List<SpacedTextLine>();	// Current text groups
		ParagraphFormat format;						// Mtext style of current component
		double spaceFactor;						// Line space
		LineSpacingStyle lineSpacingStyle;					// One-and-a-half spaced?
		Vector2D position;					// Line position
		TextStyle style;							// The height (in x and y) in which the line style was defined
		SpacedTextLine currentLine;						// Text group being currently collected
		ParagraphSegment segment;						// If not null, then we're collecting within braces
		bool isFlowing;
	}
}
