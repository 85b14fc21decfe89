/*
 * Reads tables from an installed font file and compares the parsed values with numbers read
 * independently. A FontReadContext wraps the stream. The head, hhea and maxp entries come from its
 * getters, while the hmtx, loca, cmap and kern entries are read through a helper that first seeks
 * to the offset in their table record. Each test opens the file again and disposes of it at the
 * end.
 */
using System.IO;
using Document.Pdf.Font.TrueType;
using Xunit;

namespace QUAVIRA.Tests.Pdf
{
    // DejaVu Sans 2.37 from Debian's fonts-dejavu-core (.ci/run installs it). Expected values read
    // apart from this code, with Python's struct module, from the font's head, hhea, maxp, hmtx,
    // loca, glyf, cmap (format 4) and kern tables.
    public class TrueTypeTests
    {
        const string FontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// The seek is needed because entry.Read parses from the stream's current position.
        /// Returning the entry lets a test construct, read and assign it in one expression.
        /// </summary>
        static T Read<T>(FontReadContext context, T entry) where T : TableEntry
        {
            context.Stream.Position = entry.Offset;
            entry.Read(context);
            return entry;
        }

        [Fact]
        public void Tables_GiveGlyphCountAndMetrics()
        {
            using (Stream file = File.OpenRead(FontPath))
            {
                var context = new FontReadContext(file);
                HeadEntry head = context.GetHeadEntry();
                Assert.Equal(2048, head.unitsPerEm);
                Assert.Equal(new short[] { -2090, -948, 3673, 2524 }, new[] { head.xMin, head.yMin, head.xMax, head.yMax });
                // False means that loca holds 32-bit offsets, which the loca checks below depend
                // on.
                Assert.False(head.UsesShortOffsets);
                HorizontalHeaderEntry hhea = context.GetHorizontalHeaderEntry();
                Assert.Equal(1901, hhea.ascender);
                Assert.Equal(-483, hhea.descender);
                // hhea gives 6238 full metric pairs while maxp counts 6253 glyphs, so the last 15
                // glyphs have only a left side bearing.
                Assert.Equal(6238, hhea.NumberOfHMetrics);
                Assert.Equal(6253, context.GetMaxProfileEntry().NumGlyphs);

                // Glyphs past numberOfHMetrics repeat the last advance width.
                var hmtx = Read(context, new HorizontalMetricsEntry(context.GetTableRecord("hmtx")));
                Assert.Equal(6253, hmtx.Count);
                Assert.Equal(1401, hmtx[36].AdvanceWidth);
                Assert.Equal(16, hmtx[36].LeftSideBearing);
                // Index 6237 is the last full metric and 6252 is the last glyph, so the two
                // advances must match.
                Assert.Equal(hmtx[6237].AdvanceWidth, hmtx[6252].AdvanceWidth);

                var loca = Read(context, new IndexToLocationEntry(context.GetTableRecord("loca")));
                // loca holds one offset more than there are glyphs (6253 + 1), and the last one
                // marks the end of glyf, which equals its length.
                Assert.Equal(6254, loca.Count);
                Assert.Equal(context.GetTableRecord("glyf").Length, loca[6253]);
            }
        }

        [Fact]
        public void Cmap_MapsCharactersToGlyphs()
        {
            using (Stream file = File.OpenRead(FontPath))
            {
                var context = new FontReadContext(file);
                var cmap = Read(context, new CmapEntry(context.GetTableRecord("cmap")));
                Assert.Equal(36, cmap.MapCharacter('A'));
                Assert.Equal(58, cmap.MapCharacter('W'));
                Assert.Equal(2948, cmap.MapCharacter('\u20ac'));
            }
        }

        [Fact]
        public void Kern_ReadsHorizontalPairs()
        {
            using (Stream file = File.OpenRead(FontPath))
            {
                var context = new FontReadContext(file);
                var kern = Read(context, new KerningEntry(context.GetTableRecord("kern")));
                Assert.True(kern.HasKerningPairs);
                Assert.Equal(2727, kern.KerningPairs.Count);
                // Each key packs the left glyph into the upper 16 bits and the right glyph into
                // the lower 16; glyph 36 is 'A', as the cmap test shows.
                Assert.Equal(-131, kern.KerningPairs[(36u << 16) | 57]); // A V
                Assert.Equal(-348, kern.KerningPairs[(55u << 16) | 82]); // T o
            }
        }
    }
}
