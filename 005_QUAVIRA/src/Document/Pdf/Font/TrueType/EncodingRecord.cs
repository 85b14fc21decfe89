/*
 * Describes one encoding record of the character mapping table: platform, encoding, subtable
 * offset, and the text encoding that turns a char into that subtable's code. Read fills the fields
 * and chooses the Encoding. MatchRuleIndex ranks the record for CmapEntry, and MapCharacter
 * converts a char and looks it up in Subtable, which CmapEntry assigns only for the record it
 * picks.
 */
using System.Text;
using QUAVIRA.Text;

namespace Document.Pdf.Font.TrueType;

internal class EncodingRecord
{
    private ushort platformId;

    private ushort encodingId;

    private int subtableOffset;

    private Encoding encoding;

    /// <summary>
    /// Assigned from outside after Read; MapCharacter needs it to be non-null.
    /// </summary>
    public CmapSubtable Subtable;

    public ushort PlatformId => platformId;

    public ushort EncodingId => encodingId;

    public int SubtableOffset => subtableOffset;

    public Encoding Encoding => encoding;

    /// <summary>
    /// Returns the index of the first matching rule, or int.MaxValue when none match, so the record
    /// ranks below any record that matches.
    /// </summary>
    public int MatchRuleIndex(EncodingRule[] rules)
    {
        int result = int.MaxValue;
        for (int i = 0; i < rules.Length; i++)
        {
            if (rules[i].Matches(this))
            {
                result = i;
                break;
            }
        }

        return result;
    }

    internal void Read(FontReadContext context, long tableStart)
    {
        FontStream stream = context.Stream;
        platformId = stream.ReadUInt16();
        encodingId = stream.ReadUInt16();
        subtableOffset = stream.ReadInt32();
        // Only platforms 0 and 3 are mapped here; other platforms and unlisted encoding IDs fall
        // through to the UTF-16 default below.
        if (platformId == 0)
        {
            switch ((UnicodeEncoding)encodingId)
            {
                case UnicodeEncoding.Default:
                    encoding = Encodings.Utf16;
                    break;
                case UnicodeEncoding.Unicode2_0BmpOnly:
                    encoding = Encodings.Utf16;
                    break;
                case UnicodeEncoding.Unicode2_0:
                    encoding = Encoding.Unicode;
                    break;
            }
        }
        else if (platformId == 3)
        {
            switch ((WindowsEncoding)encodingId)
            {
                case WindowsEncoding.UnicodeBmpUcs2:
                    encoding = Encodings.Utf16;
                    break;
                case WindowsEncoding.ShiftJIS:
                    encoding = Encodings.Dos932;
                    break;
                case WindowsEncoding.PRC:
                    encoding = Encodings.Gb2312;
                    break;
                case WindowsEncoding.Big5:
                    encoding = Encodings.Ansi950;
                    break;
                case WindowsEncoding.Wansung:
                    encoding = Encodings.GetEncoding(20949);
                    break;
                case WindowsEncoding.Johab:
                    encoding = Encodings.Johab;
                    break;
                case WindowsEncoding.UnicodeUcs4:
                    encoding = Encoding.UTF32;
                    break;
            }
        }

        if (encoding == null)
        {
            encoding = Encodings.Utf16;
        }
    }

    public int MapCharacter(char c)
    {
        uint num;
        // In the UTF-16 case the char value is used directly as the code, with no encoding step.
        if (encoding == Encodings.Utf16)
        {
            num = c;
        }
        else
        {
            byte[] bytes = encoding.GetBytes(new char[1] { c });
            if (bytes == null || bytes.Length == 0)
            {
                return 0;
            }

            // Bytes from other encodings are packed little-endian with the first byte lowest, so
            // bytes 0x82, 0xA0 give 0xA082; an encoding that yields no bytes maps to glyph 0.
            num = 0u;
            int num2 = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                num += (uint)(bytes[i] << num2);
                num2 += 8;
            }
        }

        return Subtable.GetGlyphIndex(num);
    }

    /// <summary>
    /// Writes only the 8-byte record; the subtable itself is not written here.
    /// </summary>
    internal void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        stream.WriteUInt16(platformId);
        stream.WriteUInt16(encodingId);
        stream.WriteInt32(subtableOffset);
    }

    public override string ToString()
    {
        return string.Format(StringDecoder.DecodeString(29521) + platformId + StringDecoder.DecodeString(29534) + encodingId + StringDecoder.DecodeString(29517) + subtableOffset);
    }
}
