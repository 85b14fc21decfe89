/*
 * Reads a TrueType font from a native FontHandle and exposes the metrics, descriptor flags, widths
 * and kerning a PDF font needs. The constructor reads the face name, fetches the raw font bytes
 * through NativeFontMethods, wraps them in a PdfReader over a MemoryStream, and builds a
 * FontMetricScaler from the header's units per em. Each metric getter loads its table from that
 * reader on first use, caches it in a field, and passes raw font values through
 * metricScaler.OCXG8L2enl. The font bytes are cached after the first successful read.
 */
using System;
using System.IO;
using System.Security;
using System.Text;

namespace Pdf.Fonts.Gdi
{
    /// <summary>
    /// TrueType font read through GDI using P/Invoke.
    /// </summary>
    [SecuritySafeCritical]
    internal class GdiTrueTypeFont
    {
        /// <summary>
        /// Reads tables from an in-memory copy of the font bytes rather than from the handle. The
        /// table fields below stay null until an Ensure method first needs them.
        /// </summary>
        private readonly PdfReader fontReader;
        private readonly FontHandle fontHandle;
        private readonly FontOwner owner;
        private readonly FontMetricScaler metricScaler;
        private readonly GlyphMapper glyphMapper;
        private readonly string faceName;
        private FontHeaderTable headerTable;
        private PostTable postTable;
        private HorizontalHeaderTable horizontalHeaderTable;
        private HorizontalMetricsTable horizontalMetricsTable;
        private Os2Table os2Table;
        private KerningTable kerningTable;
        private byte[] fontData;

        #region Construction

        /// <summary>
        /// Initializes a new instance of the GdiTrueTypeFont class, using the specified font handle
        /// and owner.
        /// </summary>
        /// <param name="handle">The handle giving the device context and its current font.</param>
        /// <param name="owner">The owner of the font.</param>
        /// <exception cref="ArgumentNullException">If the device context is null.</exception>
        internal GdiTrueTypeFont(FontHandle handle, FontOwner owner)
        {
            // Both checks run before any field is assigned, so a handle whose SCwcJDGPpg() pointer
            // or font entry is zero is rejected before anything else runs.
            if (handle.SCwcJDGPpg() == IntPtr.Zero)
            {
                throw new ArgumentNullException("dc", "The device context cannot be null.");
            }
            if (handle.BtjcMeKD9f(FontHandleInfo.Font) == IntPtr.Zero)
            {
                throw new ArgumentException(
                    "Device context does not have a current font. This class assumes there's " +
                    "is one.", "dc");
            }
            this.fontHandle = handle;
            this.owner = owner;
            // The face name is read before GetFontData runs, so the error message built there can
            // already name the font.
            StringBuilder s = new StringBuilder(255);
            NativeFontMethods.Q5ejWKcXxA(handle.SCwcJDGPpg(), s.Capacity, s);
            this.faceName = s.ToString();
            this.glyphMapper = new GlyphMapper(this.fontHandle);
            // GetFontData reads fontHandle, so the handle must be assigned first. The reader must
            // exist before the next line, because GetUnitsPerEm loads the header table through it.
            this.fontReader = new PdfReader(
                new MemoryStream(this.GetFontData()), this.faceName);
            this.metricScaler = new FontMetricScaler(this.GetUnitsPerEm());
            // The owner is notified only after every readonly field is set; if any earlier step
            // throws, this call never happens.
            owner.__n8bf1c866f9de954caa303d86();
        }

        #endregion


        /// <summary>
        /// The face name of the font.
        /// </summary>
        public string GetFaceName() { return this.faceName;}

        /// <summary>
        /// The number of font units per em the font is based on.
        /// </summary>
        public int GetUnitsPerEm() { EnsureHeaderTable(); return headerTable.In2GllXh9L; }
        /// <summary>
        /// These getters load their table on first access and scale the raw value. FirstChar and
        /// LastChar below return the OS/2 values unscaled.
        /// </summary>
        public int ItalicAngle { get { EnsurePostTable(); return metricScaler.OCXG8L2enl((int)postTable.ItalicAngle); } }
        public int Ascent { get { EnsureHorizontalHeaderTable(); return metricScaler.OCXG8L2enl(horizontalHeaderTable.GvnGnuISwX); } }
        public int Descent { get { EnsureHorizontalHeaderTable(); return metricScaler.OCXG8L2enl(horizontalHeaderTable.kS0GbpHYum); } }
        public int CapHeight { get { EnsureOs2Table(); return metricScaler.OCXG8L2enl(os2Table.CapHeight); } }

        /// <summary>
        /// The missing width of the font.
        /// </summary>
        public int GetMissingWidth() { EnsureOs2Table(); return metricScaler.OCXG8L2enl(os2Table.CudmQ7USyL()); }

        /// <summary>
        /// Does not read the font: it always returns the scaled value of 0.
        /// </summary>
        public int StemV { get { return metricScaler.OCXG8L2enl(0); } }
        public ushort FirstChar { get { EnsureOs2Table(); return os2Table.FirstChar; } }
        public ushort LastChar { get { EnsureOs2Table(); return os2Table.LastChar; } }

        public int GetZeroValue() { return 0; }
        public int GetDefaultZeroValue() { return 0; }

        public bool IsBoldWeight() { EnsureOs2Table(); return os2Table.NERmJVpkhc(); }
        public bool IsSymbolEncoded() { EnsureOs2Table(); return os2Table.Oy8m97wMOx(); }
        
        /// <summary>
        /// Returns a new array on each call, holding the four scaled header values in this order.
        /// </summary>
        public int[] GetFontBBox()
        {
            EnsureHeaderTable();
            int[] i = new int[4];
            i[0] = metricScaler.OCXG8L2enl(headerTable.qL0GABbP9p);
            i[1] = metricScaler.OCXG8L2enl(headerTable.og5GIRaG1K);
            i[2] = metricScaler.OCXG8L2enl(headerTable.LMGG7jVY0W);
            i[3] = metricScaler.OCXG8L2enl(headerTable.creGYpfgYE);
            return i;
        }

        /// <summary>
        /// Bits follow the PDF font descriptor flags: 1 FixedPitch, 2 Serif, 4 Symbolic, 8 Script,
        /// 32 Nonsymbolic, 64 Italic. A fixed-pitch italic font that takes the else branch gets 1 | 64
        /// | 32 = 97.
        /// </summary>
        public int Flags
        {
            get
            {
                EnsureOs2Table();
                int f = 0;
                if (os2Table.P3kmFy8cBP())
                {
                    f |= 1;
                }
                if (os2Table.GUhmno58AK())
                {
                    f |= 2;
                }
                if (os2Table.a1omxfVKtY())
                {
                    f |= 8;
                }
                if (os2Table.fDimgsaK2x())
                {
                    f |= 64;
                }
                // Exactly one of 4 and 32 is set. For example, a font where only fDimgsaK2x() and
                // kZbmv7bLFR() are true gets 64 | 4 = 68.
                if (os2Table.kZbmv7bLFR())
                {
                    f |= 4;
                }
                else
                {
                    f |= 32;
                }
                return f;
            }
        }

        /// <summary>
        /// The font file data.
        /// </summary>
        /// <returns>The font file data.</returns>
        public byte[] GetFontData()
        {
            // After a successful read, later calls return the same cached array without calling
            // into native code again.
            if (this.fontData == null)
            {
                try
                {
                    // Probes with a null buffer and a size of 0. Any result other than 0 or
                    // uint.MaxValue selects the per-table reader; otherwise the whole font is read
                    // in one block.
                    uint t =
                        TableTagEncoder.ajWjQH0bKG(
                            "CMAP");
                    uint s =
                        NativeFontMethods.AQWjJj3VT6(fontHandle.SCwcJDGPpg(), t, 0, null, 0);
                    if (s != 0 && s != uint.MaxValue)
                    {
                        this.fontData = ReadFontDataFromTables();
                    }
                    else
                    {
                        this.fontData = ReadWholeFontData();
                    }
                }
                catch (Exception exception)
                {
                    // Any failure on either path is rethrown with the face name, keeping the
                    // original as the inner exception.
                    throw new Exception(
                        String.Format("Unable to obtain font data for font \"{0}\".", GetFaceName()), 
                        exception);
                }
            }
            return this.fontData;
        }

        private byte[] ReadFontDataFromTables()
        {
            FontDataReader k =
                new FontDataReader(this.fontHandle);
            return k.OdojerWv1k();
        }

        /// <summary>
        /// Uses two calls: the first, with a null buffer and table tag 0, gets the length n; the
        /// second fills a buffer of that size. If n is 0, an empty array is returned unless the
        /// second call reports 0xffffffff.
        /// </summary>
        private byte[] ReadWholeFontData()
        {
            // Get the file length.
            uint n =
                NativeFontMethods.AQWjJj3VT6(
                    this.fontHandle.SCwcJDGPpg(), 0, 0, null, 0);
            if (n == uint.MaxValue)
            {
                throw new InvalidOperationException(
                    "Unable to get file font data length for GDI." + 
                    "GetFontData returned unexpected value.");
            }
            byte[] d = new byte[n];
            uint m =
                NativeFontMethods.AQWjJj3VT6(
                    this.fontHandle.SCwcJDGPpg(), 0, 0, d, n);
            if (m == 0xffffffff)
            {
                throw new Exception("Unable to get font data from GDI for font: " + GetFaceName());
            }
            return d;
        }


        /// <summary>
        /// The kerning pairs in the font.
        /// </summary>
        /// <returns>The kerning pairs.</returns>
        public QUAVIRA.Pdf.Font.Gdi.GdiKerningPairs GetKerningPairs()
        {
            // Rereads the table and overwrites the kerningTable field on each call; nothing here
            // is cached.
            if (fontReader.UGr2mfYSJT("GetKerningPairs"))
            {
                kerningTable = (KerningTable)fontReader.a8q2jwkH3Z("GetKerningPairs");
                return new QUAVIRA.Pdf.Font.Gdi.GdiKerningPairs(kerningTable.Ebajb2ngBo(), metricScaler);
            }
            return QUAVIRA.Pdf.Font.Gdi.GdiKerningPairs.Empty;
        }

        /// <summary>
        /// Re-keys the font's glyph-pair kerning by single-byte character codes. For example, m =
        /// 65 and h = 86 map to glyphs c and k; if the source has that pair, its value is stored
        /// under the encoded codes of 65 and 86.
        /// </summary>
        public QUAVIRA.Pdf.Font.Gdi.GdiKerningPairs BuildKerningPairs()
        {
            if (fontReader.UGr2mfYSJT("GetKerningPairsW"))
            {
                kerningTable = (KerningTable)fontReader.a8q2jwkH3Z("GetKerningPairsW");
                KerningPairCollection sourcePairs =
                    kerningTable.Ebajb2ngBo();
                KerningPairCollection pairs =
                    new KerningPairCollection();
                CharacterEncoding encoding =
                    CharacterEncoding.vwHCilZfM7;
                for (int m = 0; m < 256; m++)
                {
                    // c is computed once per outer character, but the inner loop maps h again for
                    // every m, giving 256 × 256 glyph lookups in total.
                    ushort c = glyphMapper.g24wxMEBMn((char)m);
                    for (int h = 0; h < 256; h++)
                    {
                        ushort k = glyphMapper.g24wxMEBMn((char)h);
                        if (sourcePairs.lYaj7ekGxK(c, k))
                        {
                            pairs.LNdjYTZE8P(encoding.BEwjsySIWZ((char)m), 
                                           encoding.BEwjsySIWZ((char)h), 
                                           sourcePairs.Jx7jKMt8wh(c, k));
                        }
                    }
                }
                return new QUAVIRA.Pdf.Font.Gdi.GdiKerningPairs(pairs, metricScaler);
            }
            return QUAVIRA.Pdf.Font.Gdi.GdiKerningPairs.Empty;
        }

        /// <summary>
        /// The character advances.
        /// </summary>
        /// <returns>The character advances.</returns>
        public int[] GetGlyphWidths()   
        {
            EnsureHorizontalMetricsTable();
            // The entries follow the metrics table's own order, one per entry, not the order of
            // character codes.
            int[] d =  new int[horizontalMetricsTable.Count];
            for (int i = 0; i < horizontalMetricsTable.Count; i++)
            {
                d[i] = metricScaler.OCXG8L2enl(horizontalMetricsTable.UvYmEqxaEe(i).xxOC2Zychl());
            }
            return d;
        }

        public int[] GetWidthsByCharCode()
        {
            EnsureHorizontalMetricsTable();
            // The array has 256 entries, indexed by the character code of the encoding
            // used in the PDF, so the widths are rearranged accordingly.
            int[] k =  new int[256];
            // Every code starts with the scaled advance of table entry 0, so codes that no
            // character reaches keep that width.
            int o = metricScaler.OCXG8L2enl(horizontalMetricsTable.UvYmEqxaEe(0).xxOC2Zychl());
            for (int i = 0; i < 256; i++)
            {
                k[i] = o;
            }
            CharacterEncoding encoding =
                CharacterEncoding.vwHCilZfM7;
            // If two characters encode to the same code, the later i overwrites the earlier width.
            // BEwjsySIWZ must return a value below 256, or the array index throws.
            for (int i = 0; i < 256; i++)
            {
                ushort j = GetGlyphIndex((char)i);
                ushort code = encoding.BEwjsySIWZ((char)i);
                k[code] = metricScaler.OCXG8L2enl(horizontalMetricsTable.UvYmEqxaEe(j).xxOC2Zychl());
            }
            return k;
        }

        public ushort GetGlyphIndex(char c)
        {
            return this.glyphMapper.g24wxMEBMn(c);
        }

        /// <summary>
        /// Each Ensure method loads its table at most once. If GetTable throws, the field stays
        /// null, so the next access tries again.
        /// </summary>
        private void EnsureHorizontalMetricsTable()
        {
            if (this.horizontalMetricsTable == null)
            {
                this.horizontalMetricsTable = (HorizontalMetricsTable)this.GetTable("GetCharWidthW");
            }
        }

        private void EnsureHorizontalHeaderTable()
        {
            if (this.horizontalHeaderTable == null)
            {
                this.horizontalHeaderTable = (HorizontalHeaderTable)this.GetTable("GetOutlineTextMetrics");
            }
        }

        private void EnsurePostTable()
        {
            if (this.postTable == null)
            {
                this.postTable = (PostTable)this.GetTable("GetTextFace");
            }
        }

        private void EnsureHeaderTable()
        {
            if (this.headerTable == null)
            {
                this.headerTable = (FontHeaderTable)this.GetTable("GetTextMetrics");
            }
        }

        private void EnsureOs2Table()
        {
            if (this.os2Table == null)
            {
                this.os2Table = (Os2Table)this.GetTable("GetOTMI");
            }
        }

        /// <summary>
        /// The string is only the key passed to the reader. Any failure becomes a new exception
        /// naming that key and the face name.
        /// </summary>
        private PdfObject GetTable(string h)
        {
            try
            {
                return this.fontReader.a8q2jwkH3Z(h);
            }
            catch
            {
                throw new Exception(
                    String.Format("Unable to obtain {0} for font \"{1}\"", h, GetFaceName()));
            }
        }
    }
}
