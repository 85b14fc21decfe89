using System;
using System.Collections.Generic;

namespace Pdf.Fonts.CidFonts
{
    /// <summary>
    /// PDF CIDFont base class.
    /// </summary>
    internal abstract class CidFontBase : QUAVIRA.Pdf.Font.Font
    {
        /// <summary>
        /// Protected constructor.
        /// </summary>
        protected CidFontBase()
        {
        }


        /// <summary>
        /// The character set name.
        /// </summary>
        /// <returns>The character set name.</returns>
        public abstract string GetCharSetName();
        /// <summary>
        /// The width array.
        /// </summary>
        /// <returns>The width array.</returns>
        public abstract QUAVIRA.Pdf.PdfWArray GetWidthsArray();
        /// <summary>
        /// Returns a map from glyph index to Unicode character.
        /// </summary>
        /// <returns>The glyph index to character map.</returns>
        public abstract IDictionary<ushort, char> GetUnicodeMap();

        #region Overrides

        /// <summary>
        /// Returns the PDF font type of this font.
        /// </summary>
        /// <returns>The PDF font type.</returns>
        public override QUAVIRA.Pdf.Font.PdfFontTypeEnum Type 
        {
            // Every subclass reports CIDFont here; this getter is not virtual.
            get { return QUAVIRA.Pdf.Font.PdfFontTypeEnum.CIDFont; }
        }

        #endregion

        /// <summary>
        /// These three together form the Adobe-Identity-0 collection by default; a subclass that
        /// overrides one should override the others so they stay consistent.
        /// </summary>
        public virtual string Registry { get { return "Adobe"; } }
        public virtual string Ordering { get { return "Identity"; } }
        public virtual int Supplement { get { return 0; } }

        /// <summary>
        /// The default glyph width.
        /// </summary>
        /// <returns>The default glyph width.</returns>
        public virtual int GetDefaultWidth() { return 1000; }
    }
}
