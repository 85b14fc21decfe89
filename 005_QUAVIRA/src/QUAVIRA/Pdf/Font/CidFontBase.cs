/*
 * Base for CID-keyed fonts. Subclasses supply the base font name, the width array and the
 * glyph-to-Unicode map. Registry, ordering, supplement and glyph scale have overridable defaults,
 * and UnitsPerEm fixes the em at 1000 units.
 */
using System.Collections.Generic;

namespace QUAVIRA.Pdf.Font
{
	abstract class CidFontBase : Font
	{
		public const int UnitsPerEm = 1000;

		public abstract string BaseFontName { get; }
		public abstract PdfWArray WidthArray { get; }
		public abstract IDictionary<ushort, char> ToUnicodeMap { get; }

		public override PdfFontTypeEnum Type
		{
			get { return PdfFontTypeEnum.CIDFont; }
		}

		public virtual string Registry
		{
            get { return StringDecoder.DecodeString(31551); }
		}

		public virtual string Ordering
		{
            get { return StringDecoder.DecodeString(31525); }
		}


		public virtual int Supplement
		{
			get { return 0; }
		}


		public virtual int GlyphScale
		{
			get { return 1000; }
		}
	}
}
