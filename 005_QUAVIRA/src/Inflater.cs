/*
 * Decompresses a DEFLATE-style Huffman stream whose block types are numbered 10, 11 and 6.
 * InflateTo pulls chunks through InflateDecoder. InflateDecoder reads block headers and decoding
 * tables through BitReader, which reads input least-significant bit first, and decodes literals
 * and length/distance pairs. Every output byte is also written to a SlidingWindow so that
 * back-references can copy earlier output. Decoding can resume mid-block: a back-reference that
 * does not fit in the caller's buffer is carried over in pendingLength and pendingDistance to the
 * next Read call.
 */
using System;
using System.IO;

internal sealed class Inflater
{
    /// <summary>
    /// Copies every decoded byte to output until Read returns 0; output is neither flushed nor
    /// rewound.
    /// </summary>
    public static void InflateTo(Stream input, Stream output)
    {
        byte[] buffer = new byte[81920];
        InflateDecoder decoder = new InflateDecoder(input);
        int count;
        while ((count = decoder.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, count);
        }
    }

    /// <summary>
    /// Pull-style decoder: each Read call decodes only as much as fits in the caller's buffer and
    /// keeps all block state in fields between calls.
    /// </summary>
    public sealed class InflateDecoder
    {
        private BitReader bitReader;

        private HuffmanTables tables;

        /// <summary>
        /// Set from the first bit of each header; once set, ReadBlockHeader refuses to start
        /// another block, which ends the stream.
        /// </summary>
        private bool lastBlockRead;

        /// <summary>
        /// Bytes still to copy verbatim from a type 10 block.
        /// </summary>
        private int storedRemaining;

        private long blockStart;

        private long position;

        private bool endOfStream;

        /// <summary>
        /// Bytes of the current back-reference not yet copied because the caller's buffer filled.
        /// </summary>
        private int pendingLength;

        /// <summary>
        /// True once symbol 256 ends a coded block, and set at once for type 10 blocks, whose end
        /// depends on storedRemaining instead.
        /// </summary>
        private bool blockComplete;

        /// <summary>
        /// Holds the latest 32769 output bytes; a back-reference can reach no further back than
        /// this.
        /// </summary>
        private SlidingWindow window = new SlidingWindow(32769);

        /// <summary>
        /// -1 means no block is active, so Read must load a header first.
        /// </summary>
        private int blockType = -1;

        private int pendingDistance = -1;

        public InflateDecoder(Stream input)
        {
            bitReader = new BitReader(input);
        }

        /// <summary>
        /// Fills the buffer across block boundaries and returns fewer than count bytes only at end
        /// of stream; after that, every call returns 0.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || endOfStream)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !endOfStream)
                {
                    endOfStream = !ReadBlockHeader();
                }
                if (endOfStream)
                {
                    break;
                }
                int decoded = DecodeBlock(buffer, offset + total, count - total);
                // DecodeBlock returning 0 means the block is used up, so resetting blockType makes
                // the next pass read a new header.
                if (decoded <= 0)
                {
                    blockType = -1;
                }
                else
                {
                    total += decoded;
                }
            }
            return total;
        }

        /// <summary>
        /// Returns false only when the previous block carried the last-block bit; otherwise it
        /// reads a 1-bit last flag and a 4-bit type and sets up the decoding tables.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (lastBlockRead)
            {
                return false;
            }
            blockStart = bitReader.BitPosition;
            lastBlockRead = (bitReader.ReadBits(1) > 0);
            blockType = bitReader.ReadBits(4);
            if (blockType == 10)
            {
                // Type 10 data starts on a byte boundary, and its 16-bit byte count is taken after
                // XOR with the fixed mask.
                bitReader.AlignToByte();
                storedRemaining = bitReader.ReadBits(16) ^ 0xFD29;
                // Type 10 blocks need no tables because DecodeBlock copies their bytes raw.
                tables = null;
                blockComplete = true;
            }
            else if (blockType == 11)
            {
                storedRemaining = 0;
                // Type 11 reuses the shared, prebuilt DeflateTables.apr tables.
                tables = DeflateTables.apr;
                blockComplete = false;
            }
            else if (blockType == 6)
            {
                CodeEntry[] literalCodes;
                CodeEntry[] distanceCodes;
                // Type 6 carries its own code lengths, which are read first and then built into
                // tables by DeflateTables.aqb.
                ReadDynamicTables(bitReader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                tables = DeflateTables.aqb(literalCodes, distanceCodes);
                blockComplete = false;
            }
            position = bitReader.BitPosition;
            return true;
        }

        /// <summary>
        /// Writes up to count bytes at offset and returns how many were written. A return of 0
        /// tells Read the block is finished.
        /// </summary>
        private int DecodeBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            switch (blockType)
            {
                case 10:
                    if (storedRemaining > 0)
                    {
                        int length = Math.Min(count, storedRemaining);
                        bitReader.ReadBytes(buffer, offset, length);
                        // Raw bytes also enter the window so later blocks can refer back into
                        // them.
                        window.WriteBytes(buffer, offset, length);
                        storedRemaining -= length;
                        count -= length;
                        offset += length;
                    }
                    break;
                default:
                    if (blockComplete == false)
                    {
                        // A back-reference cut off by the previous call is finished before any new
                        // symbol is decoded.
                        if (pendingLength > 0)
                        {
                            CopyPending(buffer, ref offset, ref count);
                        }
                        if (count > 0)
                        {
                            while (true)
                            {
                                int symbol = DecodeSymbol(bitReader, tables.arc);
                                // The assignment records completion so the next call writes
                                // nothing and returns 0.
                                if (blockComplete = (symbol == 256))
                                {
                                    break;
                                }
                                if (symbol < 256)
                                {
                                    buffer[offset++] = (byte)symbol;
                                    count--;
                                    window.WriteByte((byte)symbol);
                                }
                                else if (symbol <= 285)
                                {
                                    // Symbols 257 to 285 are lengths, each followed by a distance
                                    // code; CopyPending may copy only part and leave the rest in
                                    // pendingLength.
                                    pendingLength = DecodeLength(bitReader, symbol);
                                    pendingDistance = DecodeDistance(bitReader, tables.ard);
                                    CopyPending(buffer, ref offset, ref count);
                                }
                                // Stops when the caller's buffer is full, leaving the decoder
                                // mid-block for the next Read.
                                if (count <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }
            position = bitReader.BitPosition;
            return offset - start;
        }

        /// <summary>
        /// Copies min(pendingLength, count) bytes from pendingDistance back. When the distance is
        /// shorter than the length, the same history chunk is repeated, which is correct because
        /// the output repeats with that period. Example: the window ends in "ab", distance 2 and
        /// length 5 give copies of "ab", "ab", then "a", so the output is "ababa".
        /// </summary>
        private void CopyPending(byte[] buffer, ref int offset, ref int count)
        {
            byte[] history = null;
            int length = Math.Min(pendingLength, count);
            count -= length;
            // At most pendingDistance bytes exist behind the write position, so the fetch is
            // capped there.
            history = window.ReadHistory(pendingDistance, Math.Min(length, pendingDistance));
            pendingLength -= length;
            while (length > history.Length)
            {
                Array.Copy(history, 0, buffer, offset, history.Length);
                offset += history.Length;
                length -= history.Length;
                // Each repeated chunk is also written to the window so that it stays in step with
                // the output.
                window.WriteBytes(history, 0, history.Length);
            }
            Array.Copy(history, 0, buffer, offset, length);
            window.WriteBytes(history, 0, length);
            offset += length;
        }

        /// <summary>
        /// Decodes and discards count bytes; returns false if the stream ended first.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Decodes and discards everything up to the end of the stream.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks the tree one bit per step, taking arb on 1 and ara on 0, until a node whose aqy is
        /// true, and returns that node's aqz.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.aqy)
            {
                node = ((reader.ReadBits(1) > 0) ? node.arb : node.ara);
            }
            return node.aqz;
        }

        private static int DecodeLength(BitReader reader, int symbol)
        {
            // Base length and extra-bit count come from DeflateTables.aqe; the extra bits are
            // added to the base as an unsigned offset.
            DeflateTables.aqe(symbol, out var baseLength, out var extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int DecodeDistance(BitReader reader, HuffmanNode node)
        {
            int symbol = DecodeSymbol(reader, node);
            // If apv gave 5 and apw gave 1 for the symbol and the extra bit read were 1, the
            // distance would be 6.
            int baseDistance = DeflateTables.apv[symbol];
            int extraBits = DeflateTables.apw[symbol];
            if (extraBits > 0)
            {
                return baseDistance + reader.ReadBits(extraBits);
            }
            return baseDistance;
        }

        /// <summary>
        /// Reads a literal count (5 bits plus 257), a distance count (5 bits plus 1) and a
        /// code-length count (4 bits plus 4, so 4 to 19). It then decodes all lengths as one
        /// sequence and splits it, the first literalCount lengths for literals and the rest for
        /// distances.
        /// </summary>
        private void ReadDynamicTables(BitReader reader, out CodeEntry[] literalCodes, out CodeEntry[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                // 3-bit lengths arrive in the order given by DeflateTables.aps; slots not listed
                // stay 0.
                codeLengths[DeflateTables.aps[i]] = reader.ReadBits(3);
            }
            HuffmanNode codeLengthTree = DeflateTables.aqc(DeflateTables.apz(codeLengths));
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new CodeEntry[literalCount];
            for (int j = 0; j < literalCount; j++)
            {
                literalCodes[j].Code = lengths[j];
            }
            DeflateTables.aqa(literalCodes);
            distanceCodes = new CodeEntry[distanceCount];
            for (int k = 0; k < distanceCount; k++)
            {
                distanceCodes[k].Code = lengths[k + literalCount];
            }
            DeflateTables.aqa(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths. Symbol 16 repeats the previous length 3 to 6 times, symbol
        /// 17 leaves 3 to 10 zeros and symbol 18 leaves 11 to 138 zeros. Zeros need no writes
        /// because a new array starts zeroed. The index moves by repeat minus 1 and then by 1 more
        /// at the bottom of the loop, so symbol 17 with bits 2 advances i by exactly 5.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int i = 0;
            while (i < count)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i++] = symbol;
                    continue;
                }
                int repeat = 0;
                if (symbol == 16)
                {
                    repeat = reader.ReadBits(2) + 3;
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    repeat = reader.ReadBits(3) + 3;
                    i += repeat - 1;
                }
                else if (symbol == 18)
                {
                    repeat = reader.ReadBits(7) + 11;
                    i += repeat - 1;
                }
                i++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least significant first from whole stream bytes and keeps leftover bits in
    /// bitBuffer between calls.
    /// </summary>
    private sealed class BitReader
    {
        /// <summary>
        /// bitOffset counts bits already consumed from the low end of bitBuffer; bitCount counts
        /// bits loaded into it.
        /// </summary>
        private uint bitBuffer;

        private int bitOffset;

        private int bitCount;

        private Stream stream;

        /// <summary>
        /// Running total of bits consumed, including bits discarded by AlignToByte.
        /// </summary>
        internal long BitPosition;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            BitPosition += count;
            // Loads whole bytes above the bits already held until at least count unread bits are
            // available.
            for (int needed = count - (bitCount - bitOffset); needed > 0; needed -= 8)
            {
                // At end of input ReadByte returns -1, and the checked cast then throws
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }
            // Example: with byte 0xB4 loaded and offset 0, ReadBits(3) returns 4 and leaves the
            // offset at 3.
            int result = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;
            if (bitCount == bitOffset)
            {
                bitCount = (bitOffset = 0);
                bitBuffer = 0u;
            }
            else if (bitOffset >= 8)
            {
                bitBuffer >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops all buffered bits so that the next read starts at a fresh stream byte.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                BitPosition += bitCount - bitOffset;
            }
            bitCount = (bitOffset = 0);
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream and bypasses the bit buffer, so AlignToByte must come
        /// first. It stops early at end of input.
        /// </summary>
        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            BitPosition += total << 3;
        }
    }

    /// <summary>
    /// Circular buffer; position is the next write index, and older bytes are overwritten once
    /// WindowSize is reached.
    /// </summary>
    private sealed class SlidingWindow
    {
        private byte[] buffer;

        private int position;

        internal int WindowSize;

        internal long TotalWritten;

        internal SlidingWindow(int size)
        {
            WindowSize = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= WindowSize)
            {
                position = 0;
            }
            TotalWritten++;
        }

        internal void WriteBytes(byte[] data, int offset, int count)
        {
            TotalWritten += count;
            // Input at least as large as the window leaves only its last WindowSize bytes, stored
            // in order, so position restarts at 0.
            if (count >= WindowSize)
            {
                Array.Copy(data, offset + count - WindowSize, buffer, 0, WindowSize);
                position = 0;
                return;
            }
            // Wrapping example: size 10, position 8 and count 5 write 2 bytes at 8 and 9, then 3
            // bytes at 0 to 2, and position becomes 3.
            if (position + count > WindowSize)
            {
                int firstPart = WindowSize - position;
                Array.Copy(data, offset, buffer, position, firstPart);
                int secondPart = position + count - WindowSize;
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }
            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == WindowSize)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns count bytes starting distance bytes before position. Example: size 10, position
        /// 3, distance 5 and count 4 give wrapped 2, so buffer[8..9] is copied first and then
        /// buffer[0..1].
        /// </summary>
        internal byte[] ReadHistory(int distance, int count)
        {
            byte[] result = new byte[count];
            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, count);
            }
            else
            {
                int wrapped = distance - position;
                if (wrapped >= count)
                {
                    Array.Copy(buffer, WindowSize - wrapped, result, 0, count);
                }
                else
                {
                    Array.Copy(buffer, WindowSize - wrapped, result, 0, wrapped);
                    Array.Copy(buffer, 0, result, wrapped, count - wrapped);
                }
            }
            return result;
        }
    }
}
