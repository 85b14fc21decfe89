/*
 * Holds glyph outlines keyed by glyph index for the subset being built. Read loads each glyph the
 * subset lists, then loads any component glyphs of composites that are not loaded yet. Write emits
 * every loaded glyph in ascending index order.
 */
using System;
using System.Collections.Generic;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class GlyphDirectoryEntry : TableEntry
{
    private readonly IDictionary<int, Glyph> glyphs;

    public Glyph this[int glyphIndex]
    {
        get
        {
            // A missing index yields null instead of throwing, which Read uses to detect
            // components that are not loaded yet.
            glyphs.TryGetValue(glyphIndex, out var value);
            return value;
        }
        set
        {
            glyphs[glyphIndex] = value;
        }
    }

    public int GlyphCount => glyphs.Count;

    public GlyphDirectoryEntry(TableRecord record)
        : base(record)
    {
        glyphs = new Dictionary<int, Glyph>();
    }

    protected internal override void Read(FontReadContext context)
    {
        GlyphReader reader = new GlyphReader(context);
        foreach (int item in context.Subset.GlyphIndices)
        {
            Glyph glyph = reader.ReadGlyph(item);
            glyphs[glyph.GlyphIndex] = glyph;
            if (glyph.IsComposite)
            {
                int[] componentIndices = glyph.ComponentGlyphIndices;
                foreach (int num in componentIndices)
                {
                    if (this[num] == null)
                    {
                        // A component is read at the index given by Subset.MapGlyphIndex but
                        // stored under the component's own number, so a component shared by
                        // several composites is read once.
                        int index = context.Subset.MapGlyphIndex(num);
                        this[num] = reader.ReadGlyph(index);
                    }
                }
            }
        }
    }

    protected internal override void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        foreach (int index in SortedGlyphIndices)
        {
            this[index].Write(stream);
        }
    }

    private IEnumerable<int> SortedGlyphIndices
    {
        get
        {
            // Sorting a copy of the keys makes the output order independent of dictionary order.
            List<int> list = new List<int>(glyphs.Keys);
            list.Sort();
            return list;
        }
    }
}
