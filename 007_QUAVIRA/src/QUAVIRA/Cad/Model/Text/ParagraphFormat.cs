/*
 * Holds one paragraph's justification, left, first-line and right indents, space before and after,
 * line-spacing factor and an ordered tab-stop array. A format starts either from an attachment
 * point or as a copy of another format. ApplyFormatString then overlays it with a comma-separated
 * code string, where a '*' value takes the setting back from an older format. ParagraphLayout
 * reads the results through the properties when it positions and aligns lines.
 */
using System;
using System.Globalization;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>System mtext style</summary>
	internal class ParagraphFormat
	{
		/// <summary>Copy constructor</summary>
		public ParagraphFormat(ParagraphFormat o)
		{
			justification = o.Justification;
			relativeToScale = o.relativeToScale;
			leftIndent = o.leftIndent;
			firstLineIndent = o.firstLineIndent;
			rightIndent = o.rightIndent;
			spaceBefore = o.spaceBefore;
			spaceAfter = o.spaceAfter;
			// The array is shared with o, not copied; InsertTabStop always builds a new array and
			// never writes into an existing one, so inserts here leave o's stops as they were.
			tabStops = o.tabStops;
			lineSpacing = o.lineSpacing;
		}

		/// <summary>Copy constructor plus apply 'o' to the result</summary>
		public ParagraphFormat(ParagraphFormat old, ParagraphFormat o, string mtext, double scale) : this(o)
		{
			// o is copied first and the codes then override it; '*' codes read from old, which may
			// differ from o.
			ApplyFormatString(old, mtext, scale);
		}

		public ParagraphFormat(AttachmentPoint ap, double lineSpacingFactor)
		{
			// Only the horizontal part of the attachment point matters: any Center point gives
			// Centre, any Right point gives Right, and everything else gives Left.
			switch (ap)
			{
			case AttachmentPoint.TopCenter:
			case AttachmentPoint.MiddleCenter:
			case AttachmentPoint.BottomCenter:
				justification = LineBreakKind.Centre;
				break;

			case AttachmentPoint.TopRight:
			case AttachmentPoint.MiddleRight:
			case AttachmentPoint.BottomRight:
				justification = LineBreakKind.Right;
				break;

			default:
				justification = LineBreakKind.Left;
				break;
			}
			// All other fields keep their defaults: indents and spacing are zero and tabStops
			// stays null, which TabStops reports as an empty array.
			lineSpacing = lineSpacingFactor;
		}

		public static readonly TabStop[] NoTabStops = new TabStop[0];

		private LineBreakKind justification;
		private bool relativeToScale;
		private double leftIndent;							// The left margin.
		private double firstLineIndent;						// The indent.
		private double rightIndent;							// The right margin.
		private double spaceBefore;							// The vertical offset.
		private double spaceAfter;
		private TabStop[] tabStops;							// Tab stops, kept sorted.
		private double lineSpacing;							// LineSpaceFactor; factor rel to default font hardcoded line space

		/// <summary>
		/// Apply the mtext style embedded in a string to 'this' (copy,
		/// defaulting back to 'o' and apply 'mtext').
		/// </summary>
		void ApplyFormatString(ParagraphFormat old, string mtext, double scale)
		{
			// An empty string leaves this an unchanged copy of o.
			if (mtext.Length > 0)
			{
				// relativeToScale is only ever set to true here, so a flag copied from o keeps
				// scaling on even without a leading 'x'.
				if (mtext[0] == 'x')
				{
					relativeToScale = true;
					mtext = mtext.Substring(1);
				}
				// Distances and tab positions are multiplied by scaleVal; the 'sm' line-spacing
				// factor is not.
				double scaleVal = relativeToScale ? scale : 1.0;

				// Make it easier to parse later on.
				for (int i = mtext.Length - 1; i > 0; i--)
				{
					// A comma goes between a digit and a following letter, so "i1.5l3" becomes
					// "i1.5,l3". Walking backward keeps the insert from shifting characters not
					// yet visited.
					char c1 = mtext[i - 1];
					char c2 = mtext[i];
					if (char.IsDigit(c1) && char.IsLetter(c2))
						mtext = mtext.Insert(i, ",");
				}

				// The trailing ',' means the last code also runs up to a delimiter, so the
				// Substring calls below never read past the end.
				mtext = mtext + ",";
				// The first tab-related code in this string drops the inherited stops, and later
				// ones append to the new list.
				bool tabFormatsCopied = false;
				// Only the first 'r' that comes before any tab code sets the right indent.
				bool rindentSeen = false;
				while (mtext.Length > 0)
				{
					// Every code ends with a comma, so the last Substring(index + 1) returns an
					// empty string, ending the loop.
					int index = mtext.IndexOf(',');
					// A code with an unknown first character changes nothing and is skipped up to
					// the next comma.
					switch (mtext[0])
					{
						case 'i':
							if (mtext.Length > 1 && mtext[1] == '*')
								firstLineIndent = old.firstLineIndent;
							else
							{
								try
								{
									// A value that fails to parse leaves the previous indent in
									// place.
									firstLineIndent = scaleVal * double.Parse(mtext.Substring(1, index-1), CultureInfo.InvariantCulture);
								}
								catch (FormatException)
								{}
							}
							break;
						case 'l':
							if (mtext.Length > 1 && mtext[1] == '*')
								leftIndent = old.leftIndent;
							else
							{
								try
								{
									leftIndent = scaleVal * double.Parse(mtext.Substring(1, index-1), CultureInfo.InvariantCulture);
								}
								catch (FormatException)
								{}
							}
							break;
						case 't':
							string s = mtext.Substring(1, index-1);
							// A bare 't' clears all tab stops.
							if (s != string.Empty)
							{
								if (!tabFormatsCopied)
									tabStops = NoTabStops;
								tabFormatsCopied = true;
								if (s.Length != 0)
								{
									switch (s[0])
									{
										case 'D':
										case 'c':
										case 'r':
											// With index 0, only the 't' is removed, so "tc5," is
											// parsed again as the code "c5," on the next pass.
											index = 0;
											break;
										default:
											AddTabStop(TabStop.TabKind.TabPos, s, scaleVal);
											break;
									}
								}
							}
							else
								tabStops = NoTabStops;
							break;
						case 'c':
							if (!tabFormatsCopied)
							{
								tabStops = NoTabStops;
								tabFormatsCopied = true;
							}
							AddTabStop(TabStop.TabKind.CharCount, mtext.Substring(1, index-1), scaleVal);
							break;
						case 'r':
							// After any tab code, or after a first 'r', an 'r' adds a right-edge
							// tab stop instead.
							if (!rindentSeen && !tabFormatsCopied)
							{
								rindentSeen = true;
								if (mtext.Length > 1 && mtext[1] == '*')
									rightIndent = old.rightIndent;
								else
								{
									try
									{
										rightIndent = scaleVal * double.Parse(mtext.Substring(1, index-1), CultureInfo.InvariantCulture);
									}
									catch (FormatException)
									{}
								}
							}
							else
							{
								if (!tabFormatsCopied)
								{
									tabStops = NoTabStops;
									tabFormatsCopied = true;
								}
								AddTabStop(TabStop.TabKind.RemainingSpaceToRightEdge, mtext.Substring(1, index-1), scaleVal);
							}
							break;
						case 's':
							if (mtext.Length > 1)
							{
								// "sm1.5" sets the factor to 1.5, and "s*" restores old's factor.
								if (mtext[1] == 'm')
									lineSpacing = double.Parse(mtext.Substring(2, index-2), CultureInfo.InvariantCulture);
								else if (mtext[1] == '*')
									lineSpacing = old.lineSpacing;
							}
							break;
						case 'D':
							if (!tabFormatsCopied)
							{
								tabStops = NoTabStops;
								tabFormatsCopied = true;
							}
							// The character after 'D' is the delimiter for the new tab stop.
							char c = mtext[1];
							// When the delimiter is a comma, the first comma found is that
							// delimiter, so the end moves to the next comma. For example, "D,12,"
							// gives position 12.
							if (c == ',')
							{
								index = mtext.IndexOf(',', index + 1);
								if (index == -1)
									index = mtext.Length - 1;
							}
							// ParseDouble turns an unparsable position into 0.
							InsertTabStop(TabStop.TabKind.Delimiter, ParseDouble(mtext.Substring(2, index-2)), scaleVal, c);
							break;
						case 'b':
							try
							{
								spaceBefore = scaleVal * double.Parse(mtext.Substring(1, index-1), CultureInfo.InvariantCulture);
							}
							catch (FormatException)
							{}
							break;
						case 'a':
							try
							{
								spaceAfter = scaleVal * double.Parse(mtext.Substring(1, index-1), CultureInfo.InvariantCulture);
							}
							catch (FormatException)
							{}
							break;
						case 'q':
							s = mtext.Substring(1, index-1);
							if (s.Length >= 1)
							{
								// Any other letter leaves the justification unchanged.
								switch (s.Length >= 1 ? s[0] : ' ')
								{
									case 'l':
										justification = LineBreakKind.Left;
										break;
									case 'r':
										justification = LineBreakKind.Right;
										break;
									case 'c':
										justification = LineBreakKind.Centre;
										break;
									case '*':
										justification = old.justification;
										break;
									case 'j':
										justification = LineBreakKind.Justified;
										break;
									case 'd':
										justification = LineBreakKind.Distributed;
										break;
								}
							}
							break;
					}
					// While tabs are being collected, a code that starts with a digit is one more
					// tab position, so "t2,4" adds stops at 2 and 4.
					if (tabFormatsCopied && char.IsDigit(mtext[0]))
						AddTabStop(TabStop.TabKind.TabPos, mtext.Substring(0, index), scaleVal);

					// The trailing comma makes the last pass leave an empty string, which ends the
					// loop.
					mtext = mtext.Substring(index + 1);
				}
			}
		}

		/// <summary>
		/// Apply a single tab to the tab array.
		/// </summary>
		private void AddTabStop(TabStop.TabKind kind, string tab, double scale)
		{
			// Tab stops added without a 'D' code get '.' as their delimiter.
			InsertTabStop(kind, ParseDouble(tab), scale, '.');
		}

		private void AddTabStop(TabStop.TabKind kind, double position, double scale)
		{
			InsertTabStop(kind, position, scale, '.');
		}

		private void InsertTabStop(TabStop.TabKind kind, double p, double scale, char p2)
		{
			// Each insert builds a new array one longer than the old one and puts the new stop
			// before the first existing stop that compares greater, which keeps the order. For
			// example, inserting 2 into [1,3] gives [1,2,3].
			TabStop f = new TabStop(kind);
			f.Position = scale * p;
			f.Delimiter = p2;
			int i;
			TabStop[] newTabStops = new TabStop[tabStops.Length+1];
			for (i = 0; i < tabStops.Length; i++)
			{
				// Stops that compare equal stay ahead of the new one, so equal stops keep their
				// insertion order.
				if (tabStops[i].CompareTo(f) > 0)
					break;
				newTabStops[i] = tabStops[i];
			}
			newTabStops[i] = f;
			for (; i < tabStops.Length; i++)
				newTabStops[i+1] = tabStops[i];
			tabStops = newTabStops;
		}

		private static double ParseDouble(string a)
		{
			try
			{
				// Parsing uses the invariant culture, so '.' is always the decimal separator.
				return double.Parse(a, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return 0;
			}
		}

		/// <summary>Get align</summary>
		public LineBreakKind Justification
		{
			get
			{
				return justification;
			}
		}

		/// <summary>Get tabs</summary>
		public TabStop[] TabStops
		{
			get
			{
				// Return an empty array (make it easier for callers).
				return tabStops != null ? tabStops : NoTabStops;
			}
		}

		/// <summary>Left margin</summary>
		public double LeftIndent
		{
			get
			{
				return leftIndent;
			}
		}

		/// <summary>Indentation of the first line</summary>
		public double FirstLineIndent
		{
			get
			{
				return firstLineIndent;
			}
		}

		/// <summary>Right margin; 0 means no restrictions</summary>
		public double RightIndent
		{
			get
			{
				return rightIndent;
			}
		}

		/// <summary>Vertical offset</summary>
		public double SpaceBefore
		{
			get
			{
				return spaceBefore;
			}
		}

		/// <summary>Space after</summary>
		public double SpaceAfter
		{
			get
			{
				return spaceAfter;
			}
		}

		/// <summary>Line spacing factor</summary>
		public double LineSpacing
		{
			get
			{
				return lineSpacing;
			}
		}
	}
}
