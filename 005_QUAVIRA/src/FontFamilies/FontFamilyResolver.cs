using System;
using System.Collections.Generic;
using System.Security;
using akl7yUG7fcBGKgOwvtK;
using CaWp14Rxbpx7FLPuDXG;
using FontEnumeration;
using FontEnumTypes;
using FWuRwUd8orZsiTYGNE;
using jmg9NfGYcjqottYrNs5;
using Ue7GJ3RfLfEWTOIwkG8;
using QUAVIRA.Pdf.Font.Gdi;
using xOCVaPRU8UvsFnRnjrw;

namespace FontFamilies {
    /// <summary>
    /// Holds a cache of installed fonts.
    /// </summary>
    [SecuritySafeCritical]
    internal class FontFamilyResolver {
        /// <summary>
        /// Bit tested in the fontType flags reported by the enumeration callbacks.
        /// </summary>
        private const int TrueTypeFontType = 4;
        private const byte DefaultCharset = 1;
        private const int FamilyNamesParam = 1;
        private const int StylesParam = 2;
        private const int SemiBoldWeight = 600;

        /// <summary>
        /// Create an installed font cache that can enumerate and cache fonts that are installed on the system.
        /// </summary>
        /// <param name="fontSource">Source giving access to the GDI device context.</param>
        public FontFamilyResolver(FontSource fontSource) {
            // Used as a set; only keys matter, which removes duplicate face names reported once
            // per charset or script.
            _fontNameSet = new Dictionary<string, string>();
            _fontStyles = new FontStyles();
            _gdiCommands = fontSource;
        }

        /// <summary>
        /// Enumerate the names of the fonts that are installed on the system.
        /// </summary>
        public string[] FamilyNames() {
            EnumRequest logFont = new EnumRequest();
            // The charset field is set before enumeration, restricting which fonts are reported.
            logFont.lfCharSet = DefaultCharset;
            GdiInterop.EnumFontFamiliesEx(_gdiCommands.GetDeviceContext(), logFont, new FamilyEnumCallback(EnumFonts), FamilyNamesParam, 0);
            List<string> fontNames = new List<string>(_fontNameSet.Keys);
            // Sorted so callers get a stable alphabetical order regardless of enumeration order.
            fontNames.Sort();
            return fontNames.ToArray();
        }

        /// <summary>
        /// Return the styles of the specified font that are installed on the system.
        /// </summary>
        /// <param name="fontName">Name of the font to lookup.</param>
        public FontStyles LoadStyles(string fontName) {
            // The same FontStyles instance is reused and returned on every call, so a later call
            // overwrites the flags a caller holds from an earlier one.
            _fontStyles.Clear();
            GdiInterop.EnumFontFamilies(_gdiCommands.GetDeviceContext(), fontName, new FontEnumProc(EnumFontStyles), StylesParam);
            return _fontStyles;
        }

        private int EnumFonts(ref LogFontEx lpelf, ref TextMetric lpntm, uint fontType, int lParam) {
            // Non-TrueType fonts are skipped.
            if ((fontType & TrueTypeFontType) > 0) {
                string fontName = lpelf.LogFont.FaceName;
                if (!_fontNameSet.ContainsKey(fontName)) {
                    _fontNameSet.Add(fontName, string.Empty);
                }
            }
            // Returning nonzero tells GDI to continue enumerating.
            return 1;
        }

        private int EnumFontStyles(ref TextMetricEx lpelf, ref TextMetric lpntm, uint fontType, int lParam) {
            if ((fontType & TrueTypeFontType) > 0) {
                // Weights above 600 count as bold, so semibold itself (600) is treated as regular.
                bool isBold = lpelf.LogFont.lfWeight > SemiBoldWeight;
                if (lpelf.LogFont.lfItalic == 0) {
                    if (isBold) {
                        _fontStyles.BoldAvailable = true;
                    } else {
                        _fontStyles.RegularAvailable = true;
                    }
                } else {
                    if (isBold) {
                        _fontStyles.BoldItalicAvailable = true;
                    } else {
                        _fontStyles.ItalicAvailable = true;
                    }
                }
            }
            return 1;
        }

        private readonly IDictionary<string, string> _fontNameSet;
        private readonly FontStyles _fontStyles;
        private readonly FontSource _gdiCommands;
    }
}
