/*
 * Reads little-endian OLE property values and strings from streams, and renders an OLE object's
 * picture data into a bitmap of a requested size. ReadPropertyValue looks up the property type in
 * a table of reader delegates built by the static constructor. Each delegate reads through a
 * BinaryReader and then skips padding so the stream stays on a 4-byte boundary. The count-prefixed
 * readers call CheckCount before allocating, which limits the length to the bytes left on seekable
 * streams. For pictures, CreateBitmap and RenderBitmap first try a presentation chosen by
 * SelectPresentation, then fall back to the CompObj clipboard format with the primary or
 * Ole10Native data, sniffing the bytes with DetectFormat if needed; RenderImage then scales the
 * decoded image.
 */
namespace Storage.Windows.Ole;

/// <summary>
/// Holds only static members; the shared empty arrays, signatures and the property reader table are
/// all set once in the static constructor.
/// </summary>
internal static class OleBinaryReader
{
    /// <summary>
    /// Set to a CodePageDecoder, which maps each byte to the char of the same value and stops at
    /// the first zero byte.
    /// </summary>
    public static readonly IHashEncoder StringDecoder;
    public static readonly IHashEncoder DefaultCodec;
    public const int GuidByteLength = 16;
    /// <summary>
    /// A shared zero-length result, returned by ReadByteArray and the VT_UI1 vector reader for a
    /// zero count instead of allocating a new array each time.
    /// </summary>
    public static readonly byte[] EmptyBytes;
    public static readonly sbyte[] EmptySBytes;
    public const ushort NoValueMarker = 65534;
    /// <summary>
    /// Shared zero-length results for the typed array readers; ReadInt32Array, ReadInt64Array and
    /// ReadDoubleArray return these when the count is zero.
    /// </summary>
    private static readonly short[] emptyInt16s;
    private static readonly int[] emptyInt32s;
    private static readonly long[] emptyInt64s;
    private static readonly ushort[] emptyUInt16s;
    private static readonly uint[] emptyUInt32s;
    private static readonly ulong[] emptyUInt64s;
    private static readonly float[] emptySingles;
    private static readonly double[] emptyDoubles;
    private static readonly bool[] emptyBooleans;
    /// <summary>
    /// Leading-byte patterns that DetectFormat compares against the start of untyped object data.
    /// </summary>
    private static readonly byte[] wmfSignature;
    private static readonly byte[] placeableWmfSignature;
    private static readonly byte[] bitmapSignature;
    /// <summary>
    /// The encoding for code page 1252, obtained in the static constructor.
    /// </summary>
    internal static readonly System.Text.Encoding AnsiEncoding;
    /// <summary>
    /// Keys are exact PropertyType values, including VT_VECTOR and VT_ARRAY combinations; a null
    /// delegate leaves the caller's value untouched, and a missing key is rejected by
    /// ReadPropertyValue.
    /// </summary>
    private static readonly
        System.Collections.Generic.Dictionary<PropertyType, OleBinaryReader.ValueReader<object>> propertyReaders;
    /// <summary>
    /// Makes a single Read call and requires it to fill the whole buffer; any shorter count throws
    /// EndOfStreamException.
    /// </summary>
    public static void ReadFully(System.IO.Stream stream, byte[] buffer)
    {
        if (stream.Read(buffer, 0, buffer.Length) != buffer.Length) {
            throw new System.IO.EndOfStreamException
                      ("Reading more bytes than are present in the stream");
        }
    }
    /// <summary>
    /// On a seekable stream, this seeks relative to the current position and throws if Seek reports
    /// a position other than the expected one (for example, position 10 plus a skip of 3 must give
    /// 13).
    /// </summary>
    public static void SkipBytes(System.IO.Stream stream, int bytesToSkip)
    {
        long expectedPosition;
        if (bytesToSkip < 0) {
            throw new System.ArgumentException("Negative skip", "bytesToSkip");
        }
        if (stream.CanSeek) {
            expectedPosition = stream.Position + bytesToSkip;
            if (stream.Seek((long)bytesToSkip, System.IO.SeekOrigin.Current) == expectedPosition) {
                return;
            }
            throw new System.IO.EndOfStreamException("Skip past end of the stream");
        }
        // A stream that cannot seek is consumed one byte at a time, so a missing byte throws from
        // ReadRequiredByte partway through the skip.
        while (bytesToSkip-- > 0)
            ReadRequiredByte(stream);
    }
    public static void SkipReaderBytes(System.IO.BinaryReader reader, int bytesToSkip)
    {
        SkipBytes(reader.BaseStream, bytesToSkip);
    }
    /// <summary>
    /// Rejects negative counts on every stream. On seekable streams, it also rejects a count whose
    /// byte size exceeds what is left: count 10 with elementSize 2 needs 20 bytes, so 15 remaining
    /// bytes throws. With elementSize 0, only the sign is checked.
    /// </summary>
    private static void CheckCount(System.IO.Stream stream, long count, int elementSize)
    {
        if (count < 0) {
            throw new System.IO.IOException("Negative length in stream: " + count.ToString());
        }
        // The product is computed as long, so an int count times a small element size cannot
        // overflow here.
        if (stream.CanSeek && count * elementSize > stream.Length - stream.Position) {
            throw new System.IO.EndOfStreamException
                      ("Reading more bytes than are present in the stream");
        }
    }
    /// <summary>
    /// Stream.ReadByte returns -1 at the end, which is turned into EndOfStreamException so callers
    /// always get a real byte.
    /// </summary>
    public static byte ReadRequiredByte(System.IO.Stream stream)
    {
        int value;
        value = stream.ReadByte();
        if (value < 0) {
            throw new System.IO.EndOfStreamException
                      ("Reading beyond the end of the stream");
        }
        return (byte)value;
    }
    /// <summary>
    /// Builds a UTF-16 code unit with the low byte first; the bytes 0x41, 0x00 give 'A'.
    /// </summary>
    public static char ReadCharValue(System.IO.Stream stream)
    {
        byte low;
        low = ReadRequiredByte(stream);
        return (char)(ReadRequiredByte(stream) << 8 | low);
    }
    /// <summary>
    /// Assembles the value little-endian regardless of the platform, because the four reads happen
    /// in stream order: bytes 01 02 03 04 give 0x04030201.
    /// </summary>
    public static int ReadInt32Value(System.IO.Stream stream)
    {
        byte second;
        byte third;
        byte first;
        first = ReadRequiredByte(stream);
        second = ReadRequiredByte(stream);
        third = ReadRequiredByte(stream);
        return ReadRequiredByte(stream) << 24 | third << 16 | second << 8 | first;
    }
    /// <summary>
    /// The cast to short keeps the sign, so the bytes FF FF give -1.
    /// </summary>
    public static short ReadInt16Value(System.IO.Stream stream)
    {
        byte low;
        low = ReadRequiredByte(stream);
        return (short)(ReadRequiredByte(stream) << 8 | low);
    }
    /// <summary>
    /// Takes 16 bytes in the byte layout that the Guid(byte[]) constructor expects, where its first
    /// three fields are little-endian.
    /// </summary>
    public static System.Guid ReadGuidValue(System.IO.Stream stream)
    {
        byte[] bytes;
        bytes = new byte[16];
        stream.Read(bytes, 0, 16);
        return new System.Guid(bytes);
    }
    /// <summary>
    /// The length prefix counts UTF-16 characters, not bytes. A zero length returns an empty string
    /// before CheckCount runs, and a negative length throws from CheckCount.
    /// </summary>
    public static string ReadUnicodeString(System.IO.Stream stream)
    {
        int index;
        int length;
        char[] chars;
        length = ReadInt32Value(stream);
        if (length == 0) {
            return "";
        }
        CheckCount(stream, length, 2);
        chars = new char[length];
        for (index = 0; index < length; index++)
            chars[index] = ReadCharValue(stream);
        // Only a single trailing zero character is removed, so for a length of 3 holding 'H', 'i',
        // 0 the result is "Hi". Zeros in the middle of the string remain.
        if (chars[length - 1] != 0) {
            return new string(chars);
        }
        return new string(chars, 0, length - 1);
    }
    /// <summary>
    /// Reads one byte per character and widens each byte straight to the char of the same value,
    /// without going through AnsiEncoding. The length counts bytes, and no alignment padding is
    /// skipped afterwards.
    /// </summary>
    public static string ReadCodePageString(System.IO.Stream stream)
    {
        int index;
        int length;
        byte value;
        System.Text.StringBuilder builder;
        length = ReadInt32Value(stream);
        if (length == 0) {
            return "";
        }
        CheckCount(stream, length, 1);
        builder = new System.Text.StringBuilder(length);
        index = 0;
        while (index < length) {
            value = ReadRequiredByte(stream);
            builder.Append((char)value);
            index++;
        }
        // A terminating zero byte counts toward the length but is trimmed from the result.
        if (builder[length - 1] == 0) {
            builder.Length = length - 1;
        }
        return builder.ToString();
    }
    /// <summary>
    /// Makes control characters visible: each one below a space becomes a backslash, the character
    /// '0', and the character 64 higher. A line feed (10) therefore becomes \0J, and a tab (9)
    /// becomes \0I.
    /// </summary>
    public static string EscapeControlChars(string text)
    {
        int length;
        System.Text.StringBuilder builder;
        char ch;
        int index;
        length = text.Length;
        builder = new System.Text.StringBuilder(2 * length);
        for (index = 0; index < length; index++) {
            ch = text[index];
            if (ch >= ' ') {
                builder.Append(ch);
                continue;
            }
            builder.Append("\\0").Append((char)(ch + 64));
        }
        return builder.ToString();
    }
    /// <summary>
    /// The length counts characters, and decoder.IsUnicode selects 2 or 1 bytes per character. A
    /// Unicode string of length 3 reads 6 bytes and then skips 2 more to reach a 4-byte boundary;
    /// the single-byte branch skips no padding. A zero length still decodes an empty array.
    /// </summary>
    public static string ReadDecodedString(System.IO.Stream stream, IHashEncoder decoder)
    {
        byte[] bytes;
        int remainder;
        int length = ReadInt32Value(stream);
        CheckCount(stream, length, decoder.IsUnicode() ? 2 : 1);
        if (!decoder.IsUnicode()) {
            bytes = new byte[length];
            ReadFully(stream, bytes);
        }
        else {
            bytes = new byte[2 * length];
            ReadFully(stream, bytes);
            remainder = bytes.Length % 4;
            if (remainder != 0) {
                SkipBytes(stream, 4 - remainder);
            }
        }
        // The result is whatever the decoder makes of the raw bytes; CodePageDecoder stops at the
        // first zero byte.
        return decoder.Encode(bytes);
    }
    /// <summary>
    /// Reads a counted UTF-16 string, stops at a terminator, and still consumes the full padded
    /// field, so the stream ends up on a 4-byte boundary.
    /// </summary>
    public static string ReadPaddedString(System.IO.Stream stream)
    {
        int padding;
        int length;
        int index;
        char ch;
        System.Text.StringBuilder builder;
        length = ReadInt32Value(stream);
        if (length == 0) {
            return "";
        }
        CheckCount(stream, length, 2);
        builder = new System.Text.StringBuilder(length);
        // For an odd character count, two extra bytes are skipped on top of any unread characters.
        padding = 2 * (length % 2);
        index = 0;
        while (index < length) {
            ch = ReadCharValue(stream);
            if (ch == 0) {
                // Characters after the terminator are never decoded; each counts as two bytes of
                // skip here, matching the two bytes the loop reads per character.
                padding += 2 * (length - index - 1);
                break;
            }
            builder.Append(ch);
            index++;
        }
        // Worked case: for a length of 5 with the terminator at index 1, two characters (4 bytes)
        // are read, and the padding is 2 + 2×3 = 8. That makes 12 bytes in total, which is 10
        // rounded up to a multiple of 4.
        SkipBytes(stream, padding);
        return builder.ToString();
    }
    /// <summary>
    /// Reads a counted byte block and pads it to 4 bytes; a length of 5 reads 5 bytes and then
    /// skips 3.
    /// </summary>
    public static byte[] ReadByteArray(System.IO.Stream stream)
    {
        int length;
        byte[] bytes;
        int remainder;
        length = ReadInt32Value(stream);
        if (length == 0) {
            return EmptyBytes;
        }
        CheckCount(stream, length, 1);
        bytes = new byte[length];
        ReadFully(stream, bytes);
        remainder = length % 4;
        if (remainder != 0) {
            SkipBytes(stream, 4 - remainder);
        }
        return bytes;
    }
    /// <summary>
    /// Reads an Int32 count and calls valueReader once per element in order. CheckCount assumes
    /// only one byte per element, so it gives a lower bound rather than the exact size. Alignment
    /// padding is left to the caller, and a zero count returns a fresh empty array.
    /// </summary>
    public static T[] ReadArray<T>(System.IO.BinaryReader reader, IHashEncoder decoder, ValueReader<T> valueReader)
    {
        int index;
        int count;
        T[] values;
        count = reader.ReadInt32();
        if (count == 0) {
            return new T[0];
        }
        CheckCount(reader.BaseStream, count, 1);
        values = new T[count];
        for (index = 0; index < count; index++)
            values[index] = valueReader(reader, decoder);
        return values;
    }
    /// <summary>
    /// The elements are already 4 bytes wide, so no padding follows; a zero count returns the
    /// shared emptyInt32s.
    /// </summary>
    public static int[] ReadInt32Array(System.IO.BinaryReader reader)
    {
        int index;
        int count;
        int[] values;
        count = reader.ReadInt32();
        if (count == 0) {
            return emptyInt32s;
        }
        CheckCount(reader.BaseStream, count, 4);
        values = new int[count];
        for (index = 0; index < count; index++)
            values[index] = reader.ReadInt32();
        return values;
    }
    /// <summary>
    /// The elements are 8 bytes wide, so no padding follows; a zero count returns the shared
    /// emptyInt64s.
    /// </summary>
    public static long[] ReadInt64Array(System.IO.BinaryReader reader)
    {
        int index;
        int count;
        long[] values;
        count = reader.ReadInt32();
        if (count == 0) {
            return emptyInt64s;
        }
        CheckCount(reader.BaseStream, count, 8);
        values = new long[count];
        for (index = 0; index < count; index++)
            values[index] = reader.ReadInt64();
        return values;
    }
    /// <summary>
    /// Used for both VT_R8 and VT_DATE vectors; a zero count returns the shared emptyDoubles.
    /// </summary>
    public static double[] ReadDoubleArray(System.IO.BinaryReader reader)
    {
        int index;
        int count;
        double[] values;
        count = reader.ReadInt32();
        if (count == 0) {
            return emptyDoubles;
        }
        CheckCount(reader.BaseStream, count, 8);
        values = new double[count];
        for (index = 0; index < count; index++)
            values[index] = reader.ReadDouble();
        return values;
    }
    /// <summary>
    /// The layout is the rank, then one Int32 length per dimension, then the elements. The result
    /// is a zero-based System.Array whose element type is T.
    /// </summary>
    public static System.Array ReadMultiDimensionalArray<T>(System.IO.BinaryReader reader, IHashEncoder decoder, ValueReader<T> valueReader)
    {
        int rank;
        int[] lengths;
        int dimension;
        System.Array result;
        int[] indices;
        int index;
        rank = reader.ReadInt32();
        // A rank outside 1 to 31 throws before any lengths are read.
        if (rank < 1 || rank > 31) {
            throw new System.IO.IOException("Unlikely number of array dimensions: " +
                                            rank.ToString());
        }
        lengths = new int[rank];
        for (dimension = 0; dimension < rank; dimension++)
            lengths[dimension] = reader.ReadInt32();
        long total = 1;
        for (dimension = 0; dimension < rank; dimension++) {
            // An element size of 0 means this call only rejects a negative dimension length.
            CheckCount(reader.BaseStream, lengths[dimension], 0);
            total *= lengths[dimension];
            // Each length is at most int.MaxValue and the running total is kept at or below
            // int.MaxValue, so the long product cannot overflow before this check. If any
            // dimension is 0, the total is 0 and no elements are read.
            if (total > int.MaxValue) {
                throw new System.IO.IOException("Unlikely number of array elements: " +
                                                total.ToString());
            }
        }
        CheckCount(reader.BaseStream, total, 1);
        result = System.Array.CreateInstance(typeof(T), lengths);
        indices = new int[rank];
        // Elements are stored with the first index varying fastest; for lengths [2,3], the order
        // is (0,0), (1,0), (0,1), (1,1), (0,2), (1,2).
        for (index = 0; index < result.Length; index++) {
            result.SetValue(valueReader(reader, decoder), indices);
            AdvanceIndices(indices, lengths, rank);
        }
        return result;
    }
    /// <summary>
    /// Advances the indices like an odometer whose first dimension is the fastest digit. A
    /// dimension that reaches its length resets to 0 and carries into the next one, and after the
    /// last element all indices wrap back to 0.
    /// </summary>
    private static void AdvanceIndices(int[] indices, int[] lengths, int rank)
    {
        int value;
        int dimension;
        for (dimension = 0; dimension < rank; dimension++) {
            value = ++indices[dimension];
            if (value < lengths[dimension]) {
                break;
            }
            indices[dimension] = 0;
        }
    }
    /// <summary>
    /// VT_EMPTY maps to a null delegate, so value keeps whatever the caller passed in. VT_NULL sets
    /// it to null, and a type not in the table throws IOException.
    /// </summary>
    public static void ReadPropertyValue(PropertyType type, System.IO.BinaryReader reader, IHashEncoder decoder, ref object value)
    {
        ValueReader<object> valueReader;
        if (propertyReaders.TryGetValue(type, out valueReader)) {
            if (valueReader != null) {
                value = valueReader(reader, decoder);
            }
        }
        else {
            throw new System.IO.IOException("Unsupported OLE type: " + type.ToString());
        }
    }
    /// <summary>
    /// Adapts ReadDecodedString to the ValueReader shape so it can go in the table and be used as
    /// an element reader.
    /// </summary>
    private static string ReadStringValue(System.IO.BinaryReader reader, IHashEncoder decoder)
    {
        return ReadDecodedString(reader.BaseStream, decoder);
    }
    /// <summary>
    /// Hands the same reader and decoder to the PropertyValue constructor, which does the reading.
    /// </summary>
    private static PropertyValue ReadVariantValue(System.IO.BinaryReader reader, IHashEncoder decoder)
    {
        return new PropertyValue(reader, decoder);
    }
    /// <summary>
    /// Returns null for null data; otherwise it wraps the bytes in an OleObjectReader and renders
    /// them.
    /// </summary>
    public static System.Drawing.Bitmap CreateBitmap
           (byte[] data, int width, int height, int aspect, int lindex)
    {
        if (data == null) {
            return null;
        }
        return RenderBitmap(new OleObjectReader(data, 0), width, height, aspect, lindex);
    }
    /// <summary>
    /// Returns null when either size is not positive, when no usable data or format is found, and
    /// for formats other than bitmap and metafile.
    /// </summary>
    public static System.Drawing.Bitmap RenderBitmap
           (OleObjectReader oleObject, int width, int height, int aspect, int lindex)
    {
        ClipboardFormatName.StandardClipboardFormat format;
        PresentationStream presentation;
        System.IO.MemoryStream stream;
        ClipboardFormatName presentationFormat;
        CompObjStream compObj;
        ClipboardFormatName compObjFormat;
        byte[] primaryData;
        Ole10NativeStream nativeStream;
        byte[] data;
        Ole10NativeStream native;
        System.Drawing.Bitmap bitmap;
        System.Drawing.Bitmap result;
        byte[] sizeBytes;
        int headerSize;
        bool duplicateHeader;
        int headerLength;
        byte[] header;
        int offset;
        byte[] secondHeader;
        int position;
        System.Drawing.Imaging.Metafile metafile;
        System.Drawing.RectangleF bounds;
        System.Drawing.GraphicsUnit unit;
        if (width <= 0 || height <= 0) {
            return null;
        }
        // The height-to-width ratio requested by the caller; 200 wide by 100 high gives 0.5.
        // SelectPresentation compares presentations against it.
        double aspectRatio = (double)height / (double)width;
        format = ClipboardFormatName.StandardClipboardFormat.Unknown;
        stream = null;
        // A selected presentation is used only if its header has content and names a known format;
        // otherwise the CompObj path below is tried.
        presentation = SelectPresentation(oleObject, aspect, lindex, aspectRatio);
        if (presentation != null) {
            presentationFormat = presentation.PresentationHeader;
            if (presentationFormat.HasContent) {
                format = presentationFormat.Format.GetValueOrDefault(format);
                if (format != ClipboardFormatName.StandardClipboardFormat.Unknown) {
                    stream = new System.IO.MemoryStream(presentation.Data);
                }
            }
        }
        // The fallback takes its format from the CompObj block. When that block names a format,
        // the data comes from the primary stream, or from Ole10Native if there is no primary
        // stream. When it names none, the data is sniffed with DetectFormat.
        if (stream == null) {
            compObj = oleObject.GetInfoBlock();
            if (compObj != null) {
                compObjFormat = compObj.ClipboardFormat;
                if (compObjFormat.HasContent) {
                    if (compObjFormat.Format.HasValue) {
                        format = compObjFormat.Format.Value;
                        primaryData = oleObject.GetPrimaryStream();
                        if (primaryData == null) {
                            nativeStream = oleObject.GetOle10Native();
                            if (nativeStream != null) {
                                stream = new System.IO.MemoryStream(nativeStream.NativeData);
                            }
                        }
                        else {
                            stream = new System.IO.MemoryStream(primaryData);
                        }
                    }
                    else {
                        data = oleObject.GetPrimaryStream();
                        if (data == null) {
                            native = oleObject.GetOle10Native();
                            if (native != null) {
                                data = native.NativeData;
                            }
                        }
                        if (data != null) {
                            format = DetectFormat(data);
                            if (format != ClipboardFormatName.StandardClipboardFormat.Unknown) {
                                stream = new System.IO.MemoryStream(data);
                            }
                        }
                    }
                }
            }
        }
        // Reached with a known format but no data when neither the primary stream nor Ole10Native
        // is present.
        if (stream == null) {
            return null;
        }
        switch (format) {
            case ClipboardFormatName.StandardClipboardFormat.BitMap:
            case ClipboardFormatName.StandardClipboardFormat.DeviceIndependentBitMap:
                bitmap = new System.Drawing.Bitmap(stream);
                // A bitmap that already has the requested size is returned as it is. Otherwise it
                // is scaled into a new bitmap and the decoded one is disposed.
                if (bitmap.Width != width || bitmap.Height != height) {
                    try {
                        result = RenderImage
                            (bitmap, new System.Drawing.RectangleF
                                     (0f, 0f, bitmap.Width, bitmap.Height), width, height);
                    }
                    finally {
                        bitmap.Dispose();
                    }
                }
                else {
                    return bitmap;
                }
                break;
            case ClipboardFormatName.StandardClipboardFormat.MetaFilePict:
            case ClipboardFormatName.StandardClipboardFormat.EnhancedMetaFile:
                // For enhanced metafiles, the code finds where the metafile data starts before
                // Metafile reads the stream; MetaFilePict data is read from position 0 unchanged.
                if (format == ClipboardFormatName.StandardClipboardFormat.EnhancedMetaFile) {
                    sizeBytes = new byte[4];
                    stream.Read(sizeBytes, 0, 4);
                    headerSize = LittleEndianBitConverter.ToInt32(sizeBytes);
                    // A leading value of 1 sends the stream back to position 0.
                    if (headerSize != 1) {
                        duplicateHeader = false;
                        // Only a size between 88 and 296 bytes that is a multiple of 4 is treated
                        // as the length of a header block that follows the size.
                        if (headerSize >= 88 && headerSize <= 296) {
                            if (headerSize % 4 == 0) {
                                headerLength = headerSize;
                                header = new byte[headerLength];
                                if (stream.Read(header, 0, headerLength) == headerLength) {
                                    offset = 40;
                                    // The four bytes at offsets 40 to 43 of that block must equal
                                    // fixed values before a second block is looked for.
                                    if
                                        (header[offset++] == 32 && header[offset++] == 69 &&
                                        header[offset++] == 77 && header[offset++] == 70) {
                                        secondHeader = new byte[headerLength];
                                        if (stream.Read(secondHeader, 0, headerLength) == headerLength) {
                                            duplicateHeader = true;
                                            for (position = 0; position < headerLength; position++) {
                                                if (header[position] != secondHeader[position]) {
                                                    duplicateHeader = false;
                                                    break;
                                                }
                                            }
                                            if (duplicateHeader) {
                                                // Two identical header blocks were found, so the
                                                // stream is positioned at the second one; with a
                                                // size of 108, the first copy spans bytes 4 to 111
                                                // and the stream moves to 112.
                                                stream.Position = headerLength + 4;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (!duplicateHeader) {
                            // This reads the next four bytes from wherever the checks above
                            // stopped. A value of 1 moves the stream to position 4; any other
                            // value moves it back to 0.
                            stream.Read(sizeBytes, 0, 4);
                            headerSize = LittleEndianBitConverter.ToInt32(sizeBytes);
                            if (headerSize == 1) {
                                stream.Position = 4;
                            }
                            else {
                                stream.Position = 0;
                            }
                        }
                    }
                    else {
                        stream.Position = 0;
                    }
                }
                // The Metafile is built from the stream at the position chosen above.
                metafile = new System.Drawing.Imaging.Metafile(stream);
                try {
                    unit = System.Drawing.GraphicsUnit.Pixel;
                    // The bounds are taken in pixels and used as the source rectangle, so the
                    // whole metafile frame is scaled into the output.
                    bounds = metafile.GetBounds(ref unit);
                    result = RenderImage(metafile, bounds, width, height);
                }
                finally {
                    if (metafile != null) {
                        metafile.Dispose();
                    }
                }
                break;
            default:
                return null;
        }
        return result;
    }
    /// <summary>
    /// Returns a new width-by-height bitmap filled with white and draws the source rectangle
    /// stretched over it. The aspect ratio is not preserved, so a 100×50 source drawn into 200×200
    /// is stretched vertically.
    /// </summary>
    private static System.Drawing.Bitmap RenderImage
           (System.Drawing.Image image, System.Drawing.RectangleF sourceBounds, int width, int height)
    {
        System.Drawing.Brush brush;
        System.Drawing.RectangleF destination;
        System.Drawing.Bitmap bitmap;
        System.Drawing.Graphics graphics;
        bitmap = new System.Drawing.Bitmap(width, height);
        graphics = System.Drawing.Graphics.FromImage(bitmap);
        try {
            brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            graphics.FillRectangle(brush, 0, 0, width, height);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            destination = new System.Drawing.RectangleF
                (0f, 0f, width, height);
            graphics.DrawImage(image, destination, sourceBounds, System.Drawing.GraphicsUnit.Pixel);
        }
        finally {
            if (graphics != null) {
                graphics.Dispose();
            }
        }
        return bitmap;
    }
    /// <summary>
    /// Reads four little-endian Int32 values as left, top, right and bottom and converts them to a
    /// size: 10, 20, 110, 70 gives a 100×50 rectangle at (10,20).
    /// </summary>
    private static System.Drawing.Rectangle ReadRectangle(byte[] data, int offset)
    {
        int left;
        int top;
        int right;
        int bottom;
        left = LittleEndianBitConverter.ToInt32(data, offset);
        top = LittleEndianBitConverter.ToInt32(data, offset + 4);
        right = LittleEndianBitConverter.ToInt32(data, offset + 8);
        bottom = LittleEndianBitConverter.ToInt32(data, offset + 12);
        return new System.Drawing.Rectangle(left, top, right - left, bottom - top);
    }
    /// <summary>
    /// Ignores its arguments and returns true.
    /// </summary>
    private static bool ContinueEnumeration
           (System.Drawing.Imaging.EmfPlusRecordType recordType, int flags, int dataSize, nint data,
            System.Drawing.Imaging.PlayRecordCallback callbackData)
    {
        return true;
    }
    /// <summary>
    /// Returns false when the data is shorter than the prefix. Otherwise it compares bytes from the
    /// end of the prefix backwards, and an empty prefix always matches.
    /// </summary>
    private static bool StartsWith(byte[] data, byte[] prefix)
    {
        int index;
        if (data.Length < prefix.Length) {
            return false;
        }
        for (index = prefix.Length - 1; index >= 0; index--)
            if (data[index] != prefix[index]) {
                return false;
            }
        return true;
    }
    /// <summary>
    /// The three signatures differ in their first byte, so the order of the checks does not change
    /// the result. Data that matches none of them gives Unknown, which makes RenderBitmap return
    /// null.
    /// </summary>
    private static ClipboardFormatName.StandardClipboardFormat DetectFormat(byte[] data)
    {
        if (StartsWith(data, wmfSignature) || StartsWith(data, placeableWmfSignature)) {
            return ClipboardFormatName.StandardClipboardFormat.MetaFilePict;
        }
        if (StartsWith(data, bitmapSignature)) {
            return ClipboardFormatName.StandardClipboardFormat.BitMap;
        }
        return ClipboardFormatName.StandardClipboardFormat.Unknown;
    }
    /// <summary>
    /// No presentations gives null, and exactly one is returned as it is. After that, the first
    /// rule that leaves exactly one match decides: an Aspect bit overlap, then a Lindex bit
    /// overlap, each tested against all presentations. Failing both, the aspect ratio closest to
    /// the request wins.
    /// </summary>
    private static PresentationStream SelectPresentation(OleObjectReader oleObject, int aspect, int lindex, double aspectRatio)
    {
        PresentationStream[] presentations;
        System.Collections.Generic.List<PresentationStream> matches;
        int best;
        double bestRatio;
        int index;
        double ratio;
        presentations = oleObject.GetPresentations();
        if (presentations.Length == 0) {
            return null;
        }
        if (presentations.Length == 1) {
            return presentations[0];
        }
        matches = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where<PresentationStream>(presentations,
               (PresentationStream presentation) => (presentation.Aspect & aspect) !=
                           0));
        if (matches.Count == 1) {
            return matches[0];
        }
        matches = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where<PresentationStream>(presentations,
               (PresentationStream presentation) => (presentation.Lindex & lindex) !=
                           0));
        if (matches.Count == 1) {
            return matches[0];
        }
        best = 0;
        // Distance is measured as a ratio folded to be at least 1, so too wide and too tall count
        // the same. For a request of 0.5, presentations at 0.25 and 1.0 both score 2, and the
        // earlier one wins because only a strictly smaller score replaces it.
        bestRatio = presentations[0].AspectRatio / aspectRatio;
        if (bestRatio < 1d) {
            bestRatio = 1d / bestRatio;
        }
        for (index = 1; index < presentations.Length; index++) {
            ratio = presentations[index].AspectRatio / aspectRatio;
            if (ratio < 1d) {
                ratio = 1d / ratio;
            }
            if (ratio < bestRatio) {
                best = index;
                bestRatio = ratio;
            }
        }
        return presentations[best];
    }
    /// <summary>
    /// Fills the fields in order and builds the property reader table last. The scalar readers
    /// below consume 4 bytes or a multiple of 4, padding narrower values.
    /// </summary>
    static OleBinaryReader()
    {
        StringDecoder = new OleBinaryReader.CodePageDecoder();
        DefaultCodec = new StringDecoder();
        EmptyBytes = new byte[0];
        EmptySBytes = new sbyte[0];
        emptyInt16s = new short[0];
        emptyInt32s = new int[0];
        emptyInt64s = new long[0];
        emptyUInt16s = new ushort[0];
        emptyUInt32s = new uint[0];
        emptyUInt64s = new ulong[0];
        emptySingles = new float[0];
        emptyDoubles = new double[0];
        emptyBooleans = new bool[0];
        wmfSignature = new byte[]{1, 0, 9, 0};
        placeableWmfSignature = new byte[]{215, 205, 198, 154};
        bitmapSignature = new byte[]{66, 77};
        AnsiEncoding = System.Text.Encoding.GetEncoding(1252);
        propertyReaders = new System.Collections.Generic.Dictionary<PropertyType, ValueReader<object>>
                  ();
        // A null delegate tells ReadPropertyValue to leave the value unchanged; VT_NULL instead
        // sets it to null.
        propertyReaders.Add(PropertyType.VT_EMPTY, null);
        propertyReaders.Add(PropertyType.VT_NULL, (reader, decoder) => null);
        // A 2-byte value followed by 2 padding bytes; the result is boxed as int, not short.
        propertyReaders.Add(PropertyType.VT_I2, (reader, decoder) => {
            short value = reader.ReadInt16();
            SkipReaderBytes(reader, 2);
            return (int)value;
        });
        propertyReaders.Add(PropertyType.VT_I4, (reader, decoder) => reader.ReadInt32());
        propertyReaders.Add(PropertyType.VT_R4, (reader, decoder) => reader.ReadSingle());
        propertyReaders.Add(PropertyType.VT_R8, (reader, decoder) => reader.ReadDouble());
        // The currency value is returned as its raw Int64 without scaling, and VT_DATE below is
        // returned as a raw double.
        propertyReaders.Add(PropertyType.VT_CY, (reader, decoder) => reader.ReadInt64());
        propertyReaders.Add(PropertyType.VT_DATE, (reader, decoder) => reader.ReadDouble());
        propertyReaders.Add(PropertyType.VT_BSTR, ReadStringValue);
        propertyReaders.Add(PropertyType.VT_ERROR, (reader, decoder) => reader.ReadInt32());
        // Any non-zero 16-bit value reads as true; 2 padding bytes follow.
        propertyReaders.Add(PropertyType.VT_BOOL, (reader, decoder) => {
            bool value = reader.ReadInt16() != 0;
            SkipReaderBytes(reader, 2);
            return value;
        });
        propertyReaders.Add(PropertyType.VT_VARIANT, ReadVariantValue);
        // BinaryReader.ReadDecimal consumes 16 bytes in the .NET decimal layout.
        propertyReaders.Add(PropertyType.VT_DECIMAL, (reader, decoder) => reader.ReadDecimal());
        // One data byte followed by 3 padding bytes keeps the 4-byte alignment.
        propertyReaders.Add(PropertyType.VT_I1, (reader, decoder) => {
            sbyte value = reader.ReadSByte();
            SkipReaderBytes(reader, 3);
            return value;
        });
        propertyReaders.Add(PropertyType.VT_UI1, (reader, decoder) => {
            byte value = reader.ReadByte();
            SkipReaderBytes(reader, 3);
            return value;
        });
        propertyReaders.Add(PropertyType.VT_UI2, (reader, decoder) => {
            ushort value = reader.ReadUInt16();
            SkipReaderBytes(reader, 2);
            return value;
        });
        propertyReaders.Add(PropertyType.VT_UI4, (reader, decoder) => reader.ReadUInt32());
        propertyReaders.Add(PropertyType.VT_I8, (reader, decoder) => reader.ReadInt64());
        propertyReaders.Add(PropertyType.VT_UI8, (reader, decoder) => reader.ReadUInt64());
        propertyReaders.Add(PropertyType.VT_INT, (reader, decoder) => reader.ReadInt32());
        propertyReaders.Add(PropertyType.VT_UINT, (reader, decoder) => reader.ReadUInt32());
        propertyReaders.Add(PropertyType.VT_LPSTR, ReadStringValue);
        // VT_LPWSTR ignores the decoder and always reads UTF-16 through ReadPaddedString.
        propertyReaders.Add(PropertyType.VT_LPWSTR, (reader, decoder) => ReadPaddedString(reader.BaseStream));
        propertyReaders.Add(PropertyType.VT_FILETIME, (reader, decoder) => new FileTime(reader));
        propertyReaders.Add(PropertyType.VT_BLOB, (reader, decoder) => ReadByteArray(reader.BaseStream));
        // The stream, storage and object types are read as decoded strings, the same way as
        // VT_LPSTR.
        propertyReaders.Add(PropertyType.VT_STREAM, ReadStringValue);
        propertyReaders.Add(PropertyType.VT_STORAGE, ReadStringValue);
        propertyReaders.Add(PropertyType.VT_STREAMED_OBJECT, ReadStringValue);
        propertyReaders.Add(PropertyType.VT_STORED_OBJECT, ReadStringValue);
        propertyReaders.Add(PropertyType.VT_BLOB_OBJECT, (reader, decoder) => ReadByteArray(reader.BaseStream));
        propertyReaders.Add(PropertyType.VT_CF, (reader, decoder) => new PayloadBlock(reader));
        propertyReaders.Add(PropertyType.VT_CLSID, (reader, decoder) => ReadGuidValue(reader.BaseStream));
        propertyReaders.Add(PropertyType.VT_VERSIONED_STREAM, (reader, decoder) => new FormatIdentifier(reader.BaseStream, decoder));
        // Two-byte elements need padding only for an odd count: 3 shorts take 6 bytes, so 2 more
        // are skipped.
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_I2, (reader, decoder) => {
            short[] values =
                ReadArray<short>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt16());
            if (values.Length % 2 != 0) {
                SkipReaderBytes(reader, 2);
            }
            return values;
        });
        // Four-byte and eight-byte elements stay aligned, so these vector readers skip nothing
        // after the data.
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_I4, (reader, decoder) => ReadInt32Array(reader));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_R4, (reader, decoder) =>
            ReadArray<float>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadSingle()));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_R8, (reader, decoder) => ReadDoubleArray(reader));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_CY, (reader, decoder) => ReadInt64Array(reader));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_DATE, (reader, decoder) => ReadDoubleArray(reader));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_BSTR, (reader, decoder) =>
            ReadArray<string>(reader, decoder, ReadStringValue));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_ERROR, (reader, decoder) => ReadInt32Array(reader));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_BOOL, (reader, decoder) => {
            bool[] values =
                ReadArray<bool>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt16() != 0);
            if (values.Length % 2 == 1) {
                SkipReaderBytes(reader, 2);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_VARIANT, (reader, decoder) =>
            ReadArray<PropertyValue>(reader, decoder, ReadVariantValue));
        // One-byte elements are padded to a multiple of 4: 5 elements skip 3 bytes.
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_I1, (reader, decoder) => {
            sbyte[] values =
                ReadArray<sbyte>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadSByte());
            int remainder = values.Length % 4;
            if (remainder != 0) {
                SkipReaderBytes(reader, 4 - remainder);
            }
            return values;
        });
        // Reads the whole byte vector with one ReadFully instead of one element at a time; a zero
        // count returns the shared EmptyBytes.
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_UI1, (reader, decoder) => {
            int remainder;
            int count = reader.ReadInt32();
            if (count == 0) {
                return EmptyBytes;
            }
            CheckCount(reader.BaseStream, count, 1);
            byte[] values = new byte[count];
            ReadFully(reader.BaseStream, values);
            remainder = count % 4;
            if (remainder != 0) {
                SkipReaderBytes(reader, 4 - remainder);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_UI2, (reader, decoder) => {
            ushort[] values =
                ReadArray<ushort>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadUInt16());
            if (values.Length % 2 == 1) {
                SkipReaderBytes(reader, 2);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_UI4, (reader, decoder) =>
            ReadArray<uint>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadUInt32()));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_I8, (reader, decoder) =>
            ReadArray<long>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt64()));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_UI8, (reader, decoder) =>
            ReadArray<ulong>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadUInt64()));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_LPSTR, (reader, decoder) =>
            ReadArray<string>(reader, decoder, ReadStringValue));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_LPWSTR, (reader, decoder) =>
            ReadArray<string>(reader, decoder, (itemReader, itemDecoder) => ReadPaddedString(itemReader.BaseStream)));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_FILETIME, (reader, decoder) =>
            ReadArray<FileTime>(reader, decoder, (itemReader, itemDecoder) => new FileTime(itemReader)));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_CF, (reader, decoder) =>
            ReadArray<PayloadBlock>(reader, decoder, (itemReader, itemDecoder) => new PayloadBlock(reader)));
        propertyReaders.Add(PropertyType.VT_VECTOR | PropertyType.VT_CLSID, (reader, decoder) =>
            ReadArray<System.Guid>(reader, decoder, (itemReader, itemDecoder) => ReadGuidValue(itemReader.BaseStream)));
        // VT_ARRAY entries apply the same padding rules as the vectors, based on the total element
        // count over all dimensions.
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_I2, (reader, decoder) => {
            System.Array values =
                ReadMultiDimensionalArray<short>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt16());
            if (values.Length % 2 != 0) {
                SkipReaderBytes(reader, 2);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_I4, (reader, decoder) =>
            ReadMultiDimensionalArray<int>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt32()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_R4, (reader, decoder) =>
            ReadMultiDimensionalArray<float>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadSingle()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_R8, (reader, decoder) =>
            ReadMultiDimensionalArray<double>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadDouble()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_CY, (reader, decoder) =>
            ReadMultiDimensionalArray<long>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt64()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_DATE, (reader, decoder) =>
            ReadMultiDimensionalArray<double>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadDouble()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_BSTR, (reader, decoder) =>
            ReadMultiDimensionalArray<string>(reader, decoder, ReadStringValue));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_ERROR, (reader, decoder) =>
            ReadMultiDimensionalArray<int>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt32()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_BOOL, (reader, decoder) => {
            System.Array values =
                ReadMultiDimensionalArray<bool>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt16() != 0);
            if (values.Length % 2 != 0) {
                SkipReaderBytes(reader, 2);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_VARIANT, (reader, decoder) =>
            ReadMultiDimensionalArray<PropertyValue>(reader, decoder, ReadVariantValue));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_DECIMAL, (reader, decoder) =>
            ReadMultiDimensionalArray<decimal>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadDecimal()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_I1, (reader, decoder) => {
            System.Array values =
                ReadMultiDimensionalArray<sbyte>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadSByte());
            int remainder = values.Length % 4;
            if (remainder != 0) {
                SkipReaderBytes(reader, 4 - remainder);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_UI1, (reader, decoder) => {
            System.Array values =
                ReadMultiDimensionalArray<byte>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadByte());
            int remainder = values.Length % 4;
            if (remainder != 0) {
                SkipReaderBytes(reader, 4 - remainder);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_UI2, (reader, decoder) => {
            System.Array values =
                ReadMultiDimensionalArray<ushort>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadUInt16());
            if (values.Length % 2 != 0) {
                SkipReaderBytes(reader, 2);
            }
            return values;
        });
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_UI4, (reader, decoder) =>
            ReadMultiDimensionalArray<uint>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadUInt32()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_INT, (reader, decoder) =>
            ReadMultiDimensionalArray<int>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadInt32()));
        propertyReaders.Add(PropertyType.VT_ARRAY | PropertyType.VT_UINT, (reader, decoder) =>
            ReadMultiDimensionalArray<uint>(reader, decoder, (itemReader, itemDecoder) => itemReader.ReadUInt32()));
    }
    /// <summary>
    /// Decodes one byte per character by widening each byte to the char of the same value and stops
    /// at the first zero byte. An empty input returns "" at once.
    /// </summary>
    private class CodePageDecoder
        : IHashEncoder
    {
        public string Encode(byte[] data)
        {
            System.Text.StringBuilder builder;
            byte[] bytes;
            int index;
            byte value;
            if (data.Length == 0) {
                return "";
            }
            builder = new System.Text.StringBuilder(data.Length);
            bytes = data;
            for (index = 0; index < bytes.Length; index++) {
                value = bytes[index];
                if (value == 0) {
                    break;
                }
                builder.Append((char)value);
            }
            return builder.ToString();
        }
        /// <summary>
        /// Returning false makes ReadDecodedString read one byte per character and skip no trailing
        /// padding.
        /// </summary>
        public bool IsUnicode()
        {
            return false;
        }
        public CodePageDecoder()
        {
        }
    }
    /// <summary>
    /// A mutable holder for one EMF+ record's type, flags, size and payload; the constructor stores
    /// the values without checking them.
    /// </summary>
    internal class EmfPlusRecordData
    {
        private System.Drawing.Imaging.EmfPlusRecordType recordType;
        private int flags;
        private int size;
        private byte[] payload;
        public EmfPlusRecordData
            (System.Drawing.Imaging.EmfPlusRecordType recordType, int flags, int size,
            byte[] payload)
        {
            this.recordType = recordType;
            this.flags = flags;
            this.size = size;
            this.payload = payload;
        }
        public System.Drawing.Imaging.EmfPlusRecordType RecordType
        {
            get {
                return recordType;
            }
            set {
                recordType = value;
            }
        }
        public int Flags
        {
            get {
                return flags;
            }
            set {
                flags = value;
            }
        }
        public int Size
        {
            get {
                return size;
            }
            set {
                size = value;
            }
        }
        public byte[] Payload
        {
            get {
                return payload;
            }
            set {
                payload = value;
            }
        }
    }
    /// <summary>
    /// The covariant out T lets a reader of a reference type be used where a reader of object is
    /// expected. The object-returning lambdas in the table box value-type results.
    /// </summary>
    public delegate T ValueReader<out T>(System.IO.BinaryReader reader, IHashEncoder decoder);
}
