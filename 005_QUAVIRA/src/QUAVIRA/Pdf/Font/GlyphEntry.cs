/*
 * Tracks a run of character codes that begins at StartCode. Each Advance call moves CurrentCode
 * forward by one. An entry counts as assigned once CurrentCode differs from StartCode, and EndCode
 * returns the second constructor value.
 */
using QUAVIRA.Pdf.Security;

namespace QUAVIRA.Pdf.Font
{
	class GlyphEntry
	{
		readonly ushort fFirstChar;
		ushort fNextCharIndex;
		readonly ushort fTotalWidth;


		public GlyphEntry(ushort firstChar, ushort totalWidth)
		{
			this.fFirstChar = firstChar;
			this.fNextCharIndex = firstChar;
			this.fTotalWidth = totalWidth;
		}


		public void Advance()
		{
			this.fNextCharIndex++;
		}


		public ushort StartCode
		{
			get { return this.fFirstChar; }
		}


		public ushort CurrentCode
		{
			get { return this.fNextCharIndex; }
		}


		public ushort EndCode
		{
			get { return this.fTotalWidth; }
		}


		public bool IsAssigned
		{
			get { return this.fFirstChar != this.fNextCharIndex; }
		}


		public bool IsUnassigned
		{
			get { return !this.IsAssigned; }
		}
    }
}
