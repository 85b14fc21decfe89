/*
 * Creates the table entry class that handles a given table tag and passes it the TableRecord
 * looked up from the read context. It dispatches on the fourth character of four-character tags,
 * then compares the tag against strings from StringDecoder. Several tags share a last character,
 * so those branches try each candidate in turn. Any tag that matches no candidate, including a
 * null tag or one of the wrong length, ends in an ArgumentException.
 */
using System;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal static class TableEntryFactory
{
    public static TableEntry Create(string tag, FontReadContext context)
    {
        // The record is looked up before the tag is checked, so the lookup also runs for tags that
        // end in the exception.
        TableRecord record = context.GetTableRecord(tag);
        if (tag != null)
        {
            switch (tag.Length)
            {
                case 4:
                    // Switching on the last character narrows each tag down to one or a few string
                    // comparisons.
                    switch (tag[3])
                    {
                        case 'd':
                            if (tag == StringDecoder.DecodeString(29560))
                            {
                                return new HeadEntry(record);
                            }

                            break;
                        case 'a':
                            if (tag == StringDecoder.DecodeString(29565))
                            {
                                return new HorizontalHeaderEntry(record);
                            }

                            if (tag == StringDecoder.DecodeString(29538))
                            {
                                return new IndexToLocationEntry(record);
                            }

                            break;
                        case 'x':
                            if (tag == StringDecoder.DecodeString(29543))
                            {
                                return new HorizontalMetricsEntry(record);
                            }

                            break;
                        case 'p':
                            // Three candidate tags end in this character; they map to
                            // MaxProfileEntry, CmapEntry and RawTableEntry, tried in that order.
                            if (tag == StringDecoder.DecodeString(29548))
                            {
                                return new MaxProfileEntry(record);
                            }

                            if (tag == StringDecoder.DecodeString(29457))
                            {
                                return new CmapEntry(record);
                            }

                            if (tag == StringDecoder.DecodeString(29462))
                            {
                                return new RawTableEntry(record);
                            }

                            break;
                        case 'f':
                            if (tag == StringDecoder.DecodeString(29467))
                            {
                                return new GlyphDirectoryEntry(record);
                            }

                            break;
                        case ' ':
                            if (tag == StringDecoder.DecodeString(29440))
                            {
                                return new ControlValueEntry(record);
                            }

                            break;
                        case 'm':
                            if (tag == StringDecoder.DecodeString(29445))
                            {
                                // This tag is kept as an unparsed byte block through
                                // BinaryTableEntry, which also exposes its length.
                                return new BinaryTableEntry(record);
                            }

                            break;
                        case 't':
                            if (tag == StringDecoder.DecodeString(29450))
                            {
                                return new PostScriptEntry(record);
                            }

                            break;
                        case '2':
                            if (tag == StringDecoder.DecodeString(29455))
                            {
                                return new OS2Entry(record);
                            }

                            break;
                        case 'e':
                            if (tag == StringDecoder.DecodeString(29492))
                            {
                                return new NamingEntry(record);
                            }

                            break;
                        case 'n':
                            if (tag == StringDecoder.DecodeString(29497))
                            {
                                return new KerningEntry(record);
                            }

                            break;
                    }

                    break;
            }
        }

        // Tags with no match fall through to here, and the message places the tag between two
        // strings from StringDecoder.
        throw new global::System.ArgumentException(
            StringDecoder.DecodeString(29502) + tag + StringDecoder.DecodeString(29656),
            StringDecoder.DecodeString(29658));
    }
}
