/*
 * Models the subtable formats of a character-to-glyph mapping table and turns character codes into
 * glyph indices. ReadSubtable reads the format number, creates the matching subclass and lets its
 * Read consume the rest of the body. Each Read therefore starts just after the format field, and
 * the formats that size arrays from their length recover the subtable start as Position - 2.
 * GetGlyphIndex returns 0 for any code a subtable cannot map, which is also the base behaviour the
 * unknown and constant variants keep. Write mirrors Read: the base Write emits the format header,
 * then each subclass writes its own fields in read order.
 */
namespace Document.Pdf.Font.TrueType;

internal abstract class CmapSubtable
{
    public abstract ushort Format
    {
        get;
    }

    public abstract void Read(FontStream stream);

    public static ushort ReadFormat(FontStream stream)
    {
        return stream.ReadUInt16();
    }

    /// <summary>
    /// IsConstant switches the base Write from a 16-bit format number to WriteFixed(ConstantValue);
    /// only ConstantSubtable and SegmentedCoverageSubtable override it.
    /// </summary>
    public virtual bool IsConstant => false;

    public virtual int ConstantValue => 0;

    public virtual int GetGlyphIndex(uint charCode)
    {
        return 0;
    }

    /// <summary>
    /// For unrecognised formats this returns an UnknownSubtable without reading its body, which
    /// leaves the stream just after the format field.
    /// </summary>
    public static CmapSubtable ReadSubtable(FontStream stream)
    {
        ushort format = stream.ReadUInt16();
        CmapSubtable subtable;
        switch (format)
        {
            case 0:
                {
                    subtable = new ByteEncodingSubtable();
                    break;
                }
            case 2:
                {
                    subtable = new HighByteMappingSubtable();
                    break;
                }
            case 4:
                {
                    subtable = new SegmentMappingSubtable();
                    break;
                }
            case 6:
                {
                    subtable = new TrimmedTableSubtable();
                    break;
                }
            case 12:
                {
                    // Format 12 has a 16-bit field after the format; it is read and dropped here
                    // so that SegmentedCoverageSubtable.Read starts at its 32-bit length.
                    stream.ReadUInt16();
                    subtable = new SegmentedCoverageSubtable();
                    break;
                }
            default:
                {
                    return new UnknownSubtable(format);
                }
        }

        subtable.Read(stream);
        return subtable;
    }

    public virtual void Write(FontStream stream)
    {
        if (IsConstant)
        {
            stream.WriteFixed(ConstantValue);
        }
        else
        {
            stream.WriteUInt16(Format);
        }
    }

    /// <summary>
    /// Keeps only the format number; its inherited GetGlyphIndex maps every code to 0.
    /// </summary>
    internal class UnknownSubtable : CmapSubtable
    {
        private ushort format;

        public UnknownSubtable(ushort format)
        {
            this.format = format;
        }

        public override ushort Format => format;

        public override void Read(FontStream stream)
        {
        }
    }

    /// <summary>
    /// Reads nothing and maps every code to 0; Format is the value truncated to 16 bits, while
    /// Write sends the full value through WriteFixed.
    /// </summary>
    internal class ConstantSubtable : CmapSubtable
    {
        private int value;

        public ConstantSubtable(int value)
        {
            this.value = value;
        }

        public override ushort Format => (ushort)value;

        public override bool IsConstant => true;

        public override int ConstantValue => value;

        public override void Read(FontStream stream)
        {
        }
    }

    /// <summary>
    /// One byte per code: the glyph index for code c is glyphIdArray[c].
    /// </summary>
    internal class ByteEncodingSubtable : CmapSubtable
    {
        private ushort length;

        private ushort language;

        private byte[] glyphIdArray;

        public override int GetGlyphIndex(uint charCode)
        {
            // Codes past the end of the array, for example 300 when there are 256 entries, return
            // 0 instead of throwing.
            if (charCode >= glyphIdArray.Length)
            {
                return 0;
            }

            return glyphIdArray[(int)charCode];
        }

        public override ushort Format => 0;

        public override void Read(FontStream stream)
        {
            // ReadSubtable has already consumed the format field, so subtracting 2 gives the start
            // of the subtable.
            long start = stream.Position - 2;
            length = stream.ReadUInt16();
            language = stream.ReadUInt16();
            long position = stream.Position;
            // The array gets whatever the declared length leaves after the 6 header bytes, so
            // length 262 gives 256 entries.
            int count = length - (int)(position - start);
            glyphIdArray = new byte[count];
            // A short read throws rather than leaving trailing zero entries in the array.
            if (stream.Read(glyphIdArray, 0, count) < count)
            {
                throw new global::System.Exception(
                    StringDecoder.DecodeString(29250));
            }
        }

        public override void Write(FontStream stream)
        {
            // start is taken before base.Write so that the length arithmetic counts the format
            // field, just as Read did.
            long start = stream.Position;
            base.Write(stream);
            stream.WriteUInt16(length);
            stream.WriteUInt16(language);
            long position = stream.Position;
            // Throws when the stored length no longer matches the array size, which keeps the
            // written length field consistent with the bytes that follow.
            if (length - (int)(position - start) != glyphIdArray.Length)
            {
                throw new global::System.Exception(
                    StringDecoder.DecodeString(29287));
            }

            stream.Write(glyphIdArray, 0, glyphIdArray.Length);
        }
    }

    /// <summary>
    /// Mixed one- and two-byte code mapping: the high byte picks a subheader through subHeaderKeys,
    /// and that subheader maps a range of low bytes into glyphIndexArray.
    /// </summary>
    internal class HighByteMappingSubtable : CmapSubtable
    {
        private ushort length;

        private ushort language;

        private ushort[] subHeaderKeys = new ushort[256];

        private SubHeader[] subHeaders;

        private ushort[] glyphIndexArray;

        public override int GetGlyphIndex(uint charCode)
        {
            ushort highByte = (ushort)(((ushort)charCode & (ushort)0xFF00) >> 8);
            // Keys are byte offsets into the subheader array and each subheader is 8 bytes, so >>
            // 3 turns key 16 into subheader 2.
            int subHeaderIndex = subHeaderKeys[highByte] >> 3;
            if (subHeaderIndex == 0)
            {
                charCode &= 0xFFu;
            }

            SubHeader subHeader = subHeaders[subHeaderIndex];
            ushort lowByte = (ushort)(charCode & (0xFFu));
            // Low bytes outside [FirstCode, FirstCode + EntryCount) map to 0.
            if (lowByte < subHeader.FirstCode || lowByte >= subHeader.FirstCode + subHeader.EntryCount)
            {
                return 0;
            }

            // IdRangeOffset counts bytes from the subheader's own idRangeOffset field, which sits
            // 6 bytes into subheader k, while glyphIndexArray begins right after all N subheaders.
            // In 16-bit units the index is IdRangeOffset/2 - 4(N - k) + 3 + (low - FirstCode). For
            // example, N = 3, k = 1, IdRangeOffset = 22 and low - FirstCode = 2 give 11 - 8 + 3 +
            // 2 = 8.
            int index = (subHeader.IdRangeOffset >> 1) - (subHeaders.Length - subHeaderIndex) * 4 + 3 + (lowByte - subHeader.FirstCode);
            // An index that falls outside the loaded array returns 0 instead of throwing.
            if (index < 0 || index >= glyphIndexArray.Length)
            {
                return 0;
            }

            int glyph = glyphIndexArray[index];
            // A zero entry means no glyph and is returned without IdDelta applied.
            if (glyph == 0)
            {
                return 0;
            }

            // A non-zero entry gets IdDelta added modulo 65536, so glyph 10 with delta -12 wraps
            // to 65534.
            return glyph + subHeader.IdDelta & 0xFFFF;
        }

        public override ushort Format => 2;

        public override void Read(FontStream stream)
        {
            long start = stream.Position - 2;
            length = stream.ReadUInt16();
            language = stream.ReadUInt16();
            ushort maxKey = 0;
            for (int i = 0; i < 256; i++)
            {
                ushort key = stream.ReadUInt16();
                if (key > maxKey)
                {
                    maxKey = key;
                }

                subHeaderKeys[i] = key;
            }

            // The largest key fixes how many subheaders exist: maxKey 16 means subheaders 0 to 2,
            // so 3 are read.
            subHeaders = new SubHeader[(maxKey >> 3) + 1];
            for (int i = 0; i < subHeaders.Length; i++)
            {
                SubHeader subHeader = new SubHeader();
                subHeader.Read(stream);
                subHeaders[i] = subHeader;
            }

            glyphIndexArray = new ushort[(int)length];
            long position = stream.Position;
            // Whatever the declared length leaves after the keys and subheaders is read as 16-bit
            // glyph entries.
            int count = (length - (int)(position - start)) >> 1;
            glyphIndexArray = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                glyphIndexArray[i] = stream.ReadUInt16();
            }
        }

        public override void Write(FontStream stream)
        {
            long start = stream.Position;
            base.Write(stream);
            stream.WriteUInt16(length);
            stream.WriteUInt16(language);
            // Throws when the declared length leaves room for more glyph entries than are held;
            // this check runs before the keys are written.
            if ((length - (int)(stream.Position - start) - subHeaderKeys.Length * 2 - subHeaders.Length * 8) >> 1 > glyphIndexArray.Length)
            {
                throw new global::System.Exception(
                    StringDecoder.DecodeString(29237));
            }

            for (int i = 0; i < 256; i++)
            {
                stream.WriteUInt16(subHeaderKeys[i]);
            }

            for (int i = 0; i < subHeaders.Length; i++)
            {
                subHeaders[i].Write(stream);
            }

            long position = stream.Position;
            {
                // The count is recomputed from the declared length after the keys and subheaders,
                // matching how Read sized the array.
                int count = (length - (int)(position - start)) >> 1;
                int i = 0;
                for (; i < count; i++)
                {
                    stream.WriteUInt16(glyphIndexArray[i]);
                }
            }
        }
    }

    /// <summary>
    /// One 8-byte record holding the code range start, entry count, signed delta and range offset,
    /// read and written in that order.
    /// </summary>
    internal class SubHeader
    {
        private ushort firstCode;

        private ushort entryCount;

        private short idDelta;

        private ushort idRangeOffset;

        public ushort FirstCode => firstCode;
        public ushort EntryCount => entryCount;
        public short IdDelta => idDelta;
        public ushort IdRangeOffset => idRangeOffset;

        public void Read(FontStream stream)
        {
            firstCode = stream.ReadUInt16();
            entryCount = stream.ReadUInt16();
            idDelta = stream.ReadInt16();
            idRangeOffset = stream.ReadUInt16();
        }

        public void Write(FontStream stream)
        {
            stream.WriteUInt16(firstCode);
            stream.WriteUInt16(entryCount);
            stream.WriteInt16(idDelta);
            stream.WriteUInt16(idRangeOffset);
        }
    }

    /// <summary>
    /// Segment mapping over 16-bit codes, using parallel endCodes, startCodes, idDeltas and
    /// idRangeOffsets arrays with one slot per segment.
    /// </summary>
    internal class SegmentMappingSubtable : CmapSubtable
    {
        private ushort length;

        private ushort language;

        private ushort segCountX2;

        private ushort searchRange;

        private ushort entrySelector;

        private ushort rangeShift;

        private ushort[] endCodes;

        private ushort reservedPad;

        private ushort[] startCodes;

        private ushort[] idDeltas;

        private ushort[] idRangeOffsets;

        private ushort[] glyphIdArray;

        public override int GetGlyphIndex(uint charCode)
        {
            int glyph = 0;
            ushort code = (ushort)charCode;
            int low = 0;
            int high = endCodes.Length;
            // Binary search over the segments assumes endCodes is in ascending order. high is
            // exclusive, and a code that lies in no segment leaves glyph at 0.
            while (low < high)
            {
                int mid = (low + high) >> 1;
                if (charCode > endCodes[mid])
                {
                    low = mid + 1;
                }
                else if (charCode < startCodes[mid])
                {
                    high = mid;
                }
                else
                {
                    int offset = code - startCodes[mid];
                    ushort rangeOffset = idRangeOffsets[mid];
                    // A zero range offset means the glyph is the code plus the delta modulo 65536,
                    // so code 65 with delta 3 gives 68.
                    if (rangeOffset == 0)
                    {
                        glyph = idDeltas[mid] + code & 0xFFFF;
                        break;
                    }

                    // A non-zero range offset counts bytes from idRangeOffsets[mid] itself.
                    // Because the range offsets and glyph IDs share one array, the index is mid +
                    // rangeOffset/2 + (code - start). For example, mid 2, rangeOffset 10 and a
                    // code 3 past the start give 2 + 5 + 3 = 10.
                    int index = mid + offset + (rangeOffset >> 1);
                    if (index < 0 || index >= glyphIdArray.Length)
                    {
                        glyph = 0;
                        break;
                    }

                    glyph = glyphIdArray[index];
                    // A zero glyph entry stays 0; otherwise the segment delta is added modulo
                    // 65536.
                    if (glyph == 0)
                    {
                        break;
                    }

                    glyph = glyph + idDeltas[mid] & 0xFFFF;
                    break;
                }
            }

            return glyph;
        }

        public override ushort Format => 4;

        public override void Read(FontStream stream)
        {
            long start = stream.Position - 2;
            length = stream.ReadUInt16();
            language = stream.ReadUInt16();
            segCountX2 = stream.ReadUInt16();
            searchRange = stream.ReadUInt16();
            entrySelector = stream.ReadUInt16();
            rangeShift = stream.ReadUInt16();
            // segCountX2 stores twice the segment count, so a value of 8 means 4 segments.
            int segCount = segCountX2 >> 1;
            endCodes = new ushort[segCount];
            for (int i = 0; i < segCount; i++)
            {
                endCodes[i] = stream.ReadUInt16();
            }

            // The 16-bit pad between endCodes and startCodes is kept so that Write can reproduce
            // it.
            reservedPad = stream.ReadUInt16();
            startCodes = new ushort[segCount];
            for (int i = 0; i < segCount; i++)
            {
                startCodes[i] = stream.ReadUInt16();
            }

            idDeltas = new ushort[segCount];
            for (int i = 0; i < segCount; i++)
            {
                idDeltas[i] = stream.ReadUInt16();
            }

            long position = stream.Position;
            // Everything left within the declared length is read as one array: the segCount range
            // offsets followed by the glyph IDs.
            int count = (length - (int)(position - start)) >> 1;
            idRangeOffsets = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                idRangeOffsets[i] = stream.ReadUInt16();
            }
            // glyphIdArray aliases this same array, which lets GetGlyphIndex index from a range
            // offset's own slot forward into the glyph IDs.
            glyphIdArray = idRangeOffsets;
        }

        public override void Write(FontStream stream)
        {
            long start = stream.Position;
            base.Write(stream);
            stream.WriteUInt16(length);
            stream.WriteUInt16(language);
            stream.WriteUInt16(segCountX2);
            stream.WriteUInt16(searchRange);
            stream.WriteUInt16(entrySelector);
            stream.WriteUInt16(rangeShift);
            int segCount = segCountX2 >> 1;
            for (int i = 0; i < segCount; i++)
            {
                stream.WriteUInt16(endCodes[i]);
            }

            stream.WriteUInt16(reservedPad);
            for (int i = 0; i < segCount; i++)
            {
                stream.WriteUInt16(startCodes[i]);
            }

            for (int i = 0; i < segCount; i++)
            {
                stream.WriteUInt16(idDeltas[i]);
            }

            // Write relies on that aliasing and throws if the two references differ.
            if (idRangeOffsets != glyphIdArray)
            {
                throw new global::System.Exception(
                    StringDecoder.DecodeString(29376));
            }
            long position = stream.Position;
            {
                // The shared array is written out as far as the declared length reaches, which
                // covers both the range offsets and the glyph IDs.
                int count = (length - (int)(position - start)) >> 1;
                int i = 0;
                for (; i < count; i++)
                {
                    stream.WriteUInt16(glyphIdArray[i]);
                }
            }
        }
    }

    /// <summary>
    /// Dense mapping for one contiguous code range that starts at firstCode.
    /// </summary>
    internal class TrimmedTableSubtable : CmapSubtable
    {
        private ushort length;

        private ushort language;

        private ushort firstCode;

        private ushort entryCount;

        private ushort[] glyphIdArray;

        public override int GetGlyphIndex(uint charCode)
        {
            // Codes outside [firstCode, firstCode + entryCount) map to 0; with firstCode 32 and
            // entryCount 95, code 65 passes and reads entry 33.
            if (charCode < firstCode || charCode >= firstCode + entryCount)
            {
                return 0;
            }

            int index = (int)(charCode) - firstCode;
            // The array is sized from length rather than entryCount, so the index is checked again
            // against the real array size.
            if (index < 0 || index >= glyphIdArray.Length)
            {
                return 0;
            }

            return glyphIdArray[index];
        }

        public override ushort Format => 6;

        public override void Read(FontStream stream)
        {
            long start = stream.Position - 2;
            length = stream.ReadUInt16();
            language = stream.ReadUInt16();
            firstCode = stream.ReadUInt16();
            entryCount = stream.ReadUInt16();
            long position = stream.Position;
            // count is (length - 10) / 2, because the format, length, language, firstCode and
            // entryCount fields take 10 bytes before the entries.
            int count = (length - (int)(position - start)) >> 1;
            glyphIdArray = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                glyphIdArray[i] = stream.ReadUInt16();
            }
        }

        public override void Write(FontStream stream)
        {
            long start = stream.Position;
            base.Write(stream);
            stream.WriteUInt16(length);
            stream.WriteUInt16(language);
            stream.WriteUInt16(firstCode);
            stream.WriteUInt16(entryCount);
            long position = stream.Position;
            int count = (length - (int)(position - start)) >> 1;
            for (int i = 0; i < count; i++)
            {
                stream.WriteUInt16(glyphIdArray[i]);
            }
        }
    }

    /// <summary>
    /// 32-bit mapping built from groups of consecutive codes that map to consecutive glyph IDs.
    /// </summary>
    internal class SegmentedCoverageSubtable : CmapSubtable
    {
        private uint length;

        private uint language;

        private uint numGroups;

        private SequentialMapGroup[] groups;

        public override int GetGlyphIndex(uint charCode)
        {
            for (int i = 0; i < groups.Length; i++)
            {
                SequentialMapGroup group = groups[i];
                // The scan stops at the first group whose end is not below the code, and the code
                // is unmapped if it comes before that group's start; groups therefore have to be
                // in ascending code order.
                if (charCode <= group.EndCharCode)
                {
                    if (charCode < group.StartCharCode)
                    {
                        break;
                    }

                    // The result is the code's offset within the group plus the group's first
                    // glyph, so a group covering 32 to 126 that starts at glyph 3 maps 65 to 33 +
                    // 3 = 36.
                    return (int)(charCode - group.StartCharCode + group.StartGlyphId);
                }
            }

            return 0;
        }

        /// <summary>
        /// Format reports 0, but IsConstant makes the base Write emit ConstantValue 12 through
        /// WriteFixed in place of the 16-bit format.
        /// </summary>
        public override ushort Format => 0;

        public override bool IsConstant => true;

        public override int ConstantValue => 12;

        /// <summary>
        /// ReadSubtable has already consumed the format and the 16-bit field after it, so reading
        /// starts at the 32-bit length.
        /// </summary>
        public override void Read(FontStream stream)
        {
            length = stream.ReadUInt32();
            language = stream.ReadUInt32();
            numGroups = stream.ReadUInt32();
            groups = new SequentialMapGroup[(int)numGroups];
            for (int i = 0; i < (uint)numGroups; i++)
            {
                SequentialMapGroup group = new SequentialMapGroup();
                group.Read(stream);
                groups[i] = group;
            }
        }

        public override void Write(FontStream stream)
        {
            base.Write(stream);
            stream.WriteUInt32(length);
            stream.WriteUInt32(language);
            stream.WriteUInt32(numGroups);
            for (int i = 0; i < (uint)numGroups; i++)
            {
                groups[i].Write(stream);
            }
        }

        /// <summary>
        /// One group: an inclusive code range plus the glyph ID of its first code, each stored as
        /// 32 bits.
        /// </summary>
        internal class SequentialMapGroup
        {
            public uint StartCharCode;

            public uint EndCharCode;

            public uint StartGlyphId;

            public void Read(FontStream stream)
            {
                StartCharCode = stream.ReadUInt32();
                EndCharCode = stream.ReadUInt32();
                StartGlyphId = stream.ReadUInt32();
            }

            public void Write(FontStream stream)
            {
                stream.WriteUInt32(StartCharCode);
                stream.WriteUInt32(EndCharCode);
                stream.WriteUInt32(StartGlyphId);
            }
        }
    }
}
