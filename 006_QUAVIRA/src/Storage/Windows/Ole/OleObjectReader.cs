/*
 * Reads an OLE compound document held in a byte array and parses the standard streams of an
 * embedded OLE object. The OleObjectReader constructor parses the fixed header, then builds the
 * sector tables, the directory tree and an in-memory copy of the mini stream, which it reads
 * through the regular sector chain. A lookup by path first adds a leading backslash if one is
 * missing, then finds the node in the directory tree. It then reads the node's bytes from mini
 * sectors or from regular sectors, depending on the size compared with the header's cutoff. The
 * typed accessors wrap those bytes in a new BinaryReader and pass it to a parser class, or return
 * null when the stream is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CryptoUtilities;

namespace Storage.Windows.Ole
{
    /// <summary>
    /// Access to streams of a compound document files.
    /// </summary>
    internal class OleObjectReader
    {
        /// <summary>
        /// Name of the only stream in an ObjectPool file.
        /// </summary>
        public const string ContentsStreamName = "CONTENTS";

        /// <summary>
        /// 'CONTENTS' but with a leading backslash, which indicates it is the root-level CONTENTS stream of a compound
        /// file.
        /// </summary>
        public const string ContentsStreamPath = "\\" + ContentsStreamName;

        /// <summary>
        /// Reads only the part of the array from fileOffset to its end, without write access, so
        /// every stream position used below is relative to fileOffset: with fileOffset 100,
        /// position 0 is array byte 100.
        /// </summary>
        internal readonly BinaryReader Input;
        internal readonly CompoundHeader Header;
        internal readonly SectorTable Directory;
        internal readonly SectorReader FatTable;
        internal readonly DirectoryTree DirectoryTree;
        /// <summary>
        /// Holds the whole mini stream in memory; small streams are read from it by mini-sector
        /// index, with no header offset.
        /// </summary>
        internal readonly BinaryReader MiniStreamReader;
        internal readonly SectorReader MiniSectorTable;
        internal readonly int SectorSize;
        internal readonly int MiniSectorSize;

        /// <summary>
        /// The components are built in a fixed order: the mini stream is read through ReadChain,
        /// which needs Input, SectorSize and FatTable already set and the root entry from
        /// DirectoryTree, so that step must come after all of them.
        /// </summary>
        public OleObjectReader(byte[] cfbfBytes, int fileOffset)
        {
            Input = new BinaryReader(new MemoryStream(cfbfBytes, fileOffset, cfbfBytes.Length - fileOffset, false));
            Header = new CompoundHeader(Input);
            // Sizes come from the header's power-of-two shifts: a shift of 9 gives 1 << 9 = 512
            // bytes, and a mini shift of 6 gives 64.
            SectorSize = 1 << Header.SectorShift;
            MiniSectorSize = 1 << Header.MiniSectorShift;
            Directory = new SectorTable(this);
            FatTable = new SectorReader(this, false);
            DirectoryTree = new DirectoryTree(this);
            // The root entry's start sector and size describe the mini stream container, which is
            // read as an ordinary regular-sector chain.
            MiniStreamReader = new BinaryReader(new MemoryStream(ReadChain(DirectoryTree.Root2.Entry.StartSector, DirectoryTree.Root2.Entry.StreamSize), false));
            MiniSectorTable = new SectorReader(this, true);
        }

        /// <summary>
        /// Sector ids count from the block after the header, which is one sector long, hence the +
        /// 1: with 512-byte sectors, sector 0 starts at 512 and sector 3 at 2048.
        /// </summary>
        internal uint SectorOffset(uint sid)
        {
            return (sid + 1) * (uint) SectorSize;
        }

        internal void SeekToSector(uint sid)
        {
            Input.BaseStream.Position = SectorOffset(sid);
        }

        /// <summary>
        /// Reads a regular-sector chain into a buffer of exactly streamSize bytes; the offset of
        /// SectorSize passed to ReadSectors skips the header block, the same layout SectorOffset
        /// uses.
        /// </summary>
        internal byte[] ReadChain(uint streamLocation, uint streamSize)
        {
            // Sizes larger than the whole input are rejected before the buffer is allocated, so a
            // corrupt size cannot request more memory than the file holds.
            if( streamSize > Input.BaseStream.Length )
            {
                throw new IOException("Stream size exceeds compound file size.");
            }

            byte[] result = new byte[streamSize];
            ReadSectors(result, FatTable, Input, streamLocation, SectorSize, SectorSize);
            return result;
        }

        /// <summary>
        /// Fills the buffer by walking a sector chain: each pass seeks to sector * sectorSize +
        /// offset and copies either a full sector or the remaining tail. Only after a full sector
        /// does it look up the next id in sectorReader.Sectors. A 1300-byte buffer with 512-byte
        /// sectors copies 512, 512 and 276 bytes, with two table lookups. An empty buffer reads
        /// nothing.
        /// </summary>
        private static void ReadSectors(byte[] buffer, SectorReader sectorReader, BinaryReader reader, uint sector, int sectorSize, int offset)
        {
            int remaining;
            int readCount;

            readCount = 0;

            while( readCount < buffer.Length )
            {
                // sector is uint and sectorSize is int, so C# computes the product as long and it
                // does not wrap at 4 GB.
                reader.BaseStream.Position = sector * sectorSize + offset;

                remaining = buffer.Length - readCount;
                if( remaining <= sectorSize )
                {
                    reader.Read(buffer, readCount, remaining);
                    readCount += remaining;
                }
                else
                {
                    reader.Read(buffer, readCount, sectorSize);
                    readCount += sectorSize;
                    // The next id is looked up only while more bytes remain, so the entry that
                    // follows the last sector of a chain is never used as a position.
                    sector = sectorReader.Sectors[(int) sector];
                }
            }
        }

        /// <summary>
        /// Enumerates stream names available at the root level of the compound file (no duplicates listed).
        /// </summary>
        public List<string> ListStreamNames()
        {
            return DirectoryTree.GetAllPaths();
        }

        /// <summary>
        /// Unlike GetStreamBytes, this uses the path exactly as given, with no backslash added, and
        /// returns null when no node matches.
        /// </summary>
        public DirectoryTree.DirectoryEntry FindEntry(string path)
        {
            DirectoryTree.TreeNode node = DirectoryTree.FindNode(path);
            if( node == null )
            {
                return null;
            }

            return node.Entry;
        }

        /// <summary>
        /// Adding the backslash lets callers pass either the bare name or the root-level path. The
        /// result is null both when no node matches and when the node is not a stream.
        /// </summary>
        public byte[] GetStreamBytes(string path)
        {
            if( !path.StartsWith("\\") )
            {
                path = "\\" + path;
            }

            DirectoryTree.TreeNode node = DirectoryTree.FindNode(path);
            if( node == null )
            {
                return null;
            }

            return ReadNodeStream(node);
        }

        private byte[] ReadNodeStream(DirectoryTree.TreeNode node)
        {
            return ReadEntryStream(node.Entry);
        }

        private byte[] ReadEntryStream(DirectoryTree.DirectoryEntry entry)
        {
            // Storages and other non-stream entries give null rather than bytes.
            if( entry.EntryType != DirectoryTree.Type.Stream )
            {
                return null;
            }

            return ReadStream(entry.StartSector, entry.StreamSize);
        }

        /// <summary>
        /// Chooses the store by size. Sizes strictly below the header's MiniStreamCutoff are read
        /// from the in-memory mini stream in mini sectors with offset 0. Sizes at or above it are
        /// read from the file in regular sectors, past the header block. With a cutoff of 4096, a
        /// 4095-byte stream uses mini sectors and a 4096-byte stream uses the regular chain.
        /// </summary>
        private byte[] ReadStream(uint startSector, uint size)
        {
            if( size < Header.MiniStreamCutoff )
            {
                // Here the allocation is bounded by the length of the mini stream rather than of
                // the whole file.
                if( size > MiniStreamReader.BaseStream.Length )
                {
                    throw new IOException("Stream size exceeds mini stream size.");
                }

                byte[] result;
                result = new byte[size];
                ReadSectors(result, MiniSectorTable, MiniStreamReader, startSector, MiniSectorSize, 0);
                return result;
            }
            else
            {
                if( size > Input.BaseStream.Length )
                {
                    throw new IOException("Stream size exceeds compound file size.");
                }

                byte[] result;
                result = new byte[size];
                ReadSectors(result, FatTable, Input, startSector, SectorSize, SectorSize);
                return result;
            }
        }

        /// <param name="path">
        /// Sometimes specified with a leading backslash, which is interpreted as an indication that the stream is at
        /// the root level, while sometimes specified without it.
        /// </param>
        public bool ContainsStream(string path)
        {
            // Uses the same path normalization as GetStreamBytes but only tests for a node, so a
            // storage entry with that name also counts as present.
            if( !path.StartsWith("\\") )
            {
                path = "\\" + path;
            }
            return DirectoryTree.FindNode(path) != null;
        }

        public OleStreamHeader GetOleHeader()
        {
            // Parses the Ole stream again on each call; the OleStreamHeader constructor throws
            // IOException when that stream is missing.
            return new OleStreamHeader(this);
        }

        public byte[] GetPrimaryStream()
        {
            // Returns the raw bytes of the same stream GetOleHeader parses, or null when it is
            // absent.
            return GetStreamBytes(OleStreamHeader.OleStreamName);
        }

        public CompObjStream GetInfoBlock()
        {
            // The typed accessors share one pattern: null when the stream is absent or not a
            // stream, otherwise the bytes are parsed from a new reader at position 0, and any
            // exception from the parser propagates.
            byte[] array = GetStreamBytes(CompObjStream.CompObjStreamName);
            if( array == null )
            {
                return null;
            }

            return new CompObjStream(new BinaryReader(new MemoryStream(array)));
        }

        /// <summary>
        /// Returns all the OlePres streams that are embedded in the OLE file, in alhpabetical order.
        /// </summary>
        public PresentationStream[] GetPresentations()
        {
            List<string> list = ListStreamNames();
            // The pattern requires the leading backslash and exactly three digits after the
            // prefix, so only root-level paths in that form are kept.
            List<string> list2 = list.Where(a => PresentationStream.StreamNameRegex.IsMatch(a)).ToList();
            // Every kept name has the same prefix and a fixed-width three-digit suffix, so the
            // sort orders them by index: 000, 002, 010.
            list2.Sort();
            PresentationStream[] array = new PresentationStream[list2.Count];
            int num = 0;
            foreach( string item in list2 )
            {
                // Substring(1) drops the leading backslash; the PresentationStream constructor
                // reads through GetStreamBytes, which adds it back.
                array[num++] = new PresentationStream(this, item.Substring(1));
            }

            return array;
        }

        /// <summary>
        /// Returns the requested OlePres stream, or null if the requested one doesn't exist.
        /// </summary>
        public PresentationStream GetPresentation(int index)
        {
            // D3 pads the index to three digits, so index 5 gives the path ending in OlePres005.
            string text = string.Format(PresentationStream.PresentationStreamPathFormat, index);
            if( !ContainsStream(text) )
            {
                return null;
            }

            return new PresentationStream(this, text.Substring(1));
        }

        public Ole10NativeStream GetOle10Native()
        {
            byte[] array = GetStreamBytes(Ole10NativeStream.Ole10NativeStreamName);
            if( array == null )
            {
                return null;
            }

            return new Ole10NativeStream(new BinaryReader(new MemoryStream(array)));
        }

        public ObjectInfoStream GetObjectInfo()
        {
            byte[] array = GetStreamBytes(ObjectInfoStream.ObjInfoStreamName);
            if( array == null )
            {
                return null;
            }

            return new ObjectInfoStream(new BinaryReader(new MemoryStream(array)));
        }

        public SummaryInformation GetExtraBlock()
        {
            byte[] array = GetStreamBytes(SummaryInformation.SummaryStreamName);
            if( array == null )
            {
                return null;
            }

            return new SummaryInformation(new BinaryReader(new MemoryStream(array)));
        }

        public DocumentSummaryReader GetAuxBlock()
        {
            byte[] array = GetStreamBytes(DocumentSummaryReader.DocumentSummaryStreamName);
            if( array == null )
            {
                return null;
            }

            return new DocumentSummaryReader(new BinaryReader(new MemoryStream(array)));
        }
    }

    /// <summary>
    /// Represents OLE compound document file header, containing configuration parameters for the interpretation of the
    /// rest of the file.
    /// </summary>
    internal class CompoundHeader
    {
        internal const int DefaultSectorSize = 512;

        /// <summary>
        /// The file must begin with these eight bytes; they are compared byte by byte before any
        /// other header field is read.
        /// </summary>
        private static readonly byte[] Signature = new byte[8] { 208, 207, 17, 224, 161, 177, 26, 225 };
        internal readonly Guid ClassId;
        internal readonly ushort MinorVersion;
        internal readonly ushort MajorVersion;
        internal readonly ushort ByteOrder;
        internal readonly ushort SectorShift;
        internal readonly ushort MiniSectorShift;
        internal readonly uint NumDirectorySectors;
        internal readonly uint NumFatSectors;
        internal readonly uint FirstDirectorySector;
        internal readonly uint MiniStreamCutoff;
        internal readonly uint FirstMiniFatSector;
        internal readonly uint NumMiniFatSectors;
        internal readonly uint FirstDifatSector;
        internal readonly uint NumDifatSectors;
        /// <summary>
        /// The header stores 109 DIFAT entries inline; the array length sets how many four-byte
        /// values the constructor reads.
        /// </summary>
        internal readonly uint[] DifatSectors = new uint[109];

        /// <summary>
        /// Reads the header fields strictly in file order, so adding, removing or reordering a read
        /// shifts every later field. The fields before the table take 76 bytes. The 109 four-byte
        /// entries bring the total to 512, leaving the stream positioned just after the header.
        /// </summary>
        internal CompoundHeader(BinaryReader reader)
        {
            byte[] array;
            array = new byte[Signature.Length];
            OleBinaryReader.ReadFully(reader.BaseStream, array);
            if( !Signature.SequenceEqual(array) )
            {
                throw new IOException("Not a Compound Document File.");
            }

            ClassId = OleBinaryReader.ReadGuidValue(reader.BaseStream);
            MinorVersion = reader.ReadUInt16();
            MajorVersion = reader.ReadUInt16();
            ByteOrder = reader.ReadUInt16();
            SectorShift = reader.ReadUInt16();
            MiniSectorShift = reader.ReadUInt16();
            // 6 reserved bytes.
            reader.ReadUInt16();
            reader.ReadUInt32();
            NumDirectorySectors = reader.ReadUInt32();
            NumFatSectors = reader.ReadUInt32();
            FirstDirectorySector = reader.ReadUInt32();
            // Transaction signature.
            reader.ReadUInt32();
            MiniStreamCutoff = reader.ReadUInt32();
            FirstMiniFatSector = reader.ReadUInt32();
            NumMiniFatSectors = reader.ReadUInt32();
            FirstDifatSector = reader.ReadUInt32();
            NumDifatSectors = reader.ReadUInt32();

            for( int index = 0; index < DifatSectors.Length; index++ )
            {
                DifatSectors[index] = reader.ReadUInt32();
            }
        }
    }

    /// <summary>
    /// Access to Ole10Native streams, typically used for compatibility when OLE objects are embedded inside old-style
    /// OLE Containers.
    /// </summary>
    internal class Ole10NativeStream
    {
        /// <summary>
        /// Name of the Ole10Native stream inside a compound file of old-style OLE Containers.
        /// </summary>
        public const string Ole10NativeStreamName = "\u0001Ole10Native";

        /// <summary>
        /// 'Ole10Native', but with a leading backslash, which indicates it is the root-level Ole10Native stream of a
        /// compound file.
        /// </summary>
        public const string Ole10NativeStreamPath = "\\" + Ole10NativeStreamName;

        public readonly byte[] NativeData;

        internal Ole10NativeStream(BinaryReader reader)
        {
            // The leading int32 is a declared size, and values below 4 are rejected. The read is
            // clamped to the bytes actually left, so a size of 100 with 60 bytes remaining gives
            // 60 bytes.
            int num = reader.ReadInt32();
            if( num < 4 )
            {
                throw new IOException("Invalid Ole10Native data");
            }

            NativeData = reader.ReadBytes((int) Math.Min(num, reader.BaseStream.Length - reader.BaseStream.Position));
        }
    }

    /// <summary>
    /// Access to ObjInfo streams, typically used for compatibility when OLE objects are embedded inside old-style OLE
    /// Containers.
    /// </summary>
    internal class ObjectInfoStream
    {
        /// <summary>
        /// Name of the ObjInfo stream inside a compound file of old-style OLE Containers.
        /// </summary>
        public const string ObjInfoStreamName = "\u0003ObjInfo";

        /// <summary>
        /// 'ObjInfo', but with a leading backslash, which indicates it is the root-level ObjInfo stream of a compound
        /// file.
        /// </summary>
        public const string ObjInfoStreamPath = "\\" + ObjInfoStreamName;

        public readonly AccessFlags ObjectType;
        public readonly ItemKind Flags;
        public readonly OptionFlags ClipboardFormat;

        internal ObjectInfoStream(BinaryReader reader)
        {
            ObjectType = (AccessFlags)reader.ReadUInt16();
            // The raw value goes through EnumUtil.GetDefined with default(ItemKind) as its
            // fallback argument.
            Flags = EnumUtil.GetDefined(reader.ReadUInt16(), default(ItemKind));
            // A stream of only four bytes is accepted: the third field then keeps its default
            // instead of being read past the end.
            if( reader.BaseStream.Position + 2 > reader.BaseStream.Length )
            {
                ClipboardFormat = default(OptionFlags);
            }
            else
            {
                ClipboardFormat = (OptionFlags)reader.ReadInt16();
            }
        }
    }

    /// <summary>
    /// Access to OlePres streams. There can be up to 1000 of such streams in an OLE compound file, representing several
    /// renderings of a graphical OLE object.
    /// </summary>
    internal class PresentationStream
    {
        /// <summary>
        /// OlePres streams have a name that starts with this text, and optionally ends with a three-digit decimal
        /// index. Use the format string and <see cref="StreamNameRegex" /> to extract the index.
        /// </summary>
        public const string PresentationStreamPrefix = "\u0002OlePres";

        /// <summary>
        /// <see cref="PresentationStreamPrefix" /> with an extra backslash prefix, to designate a root-level stream.
        /// </summary>
        public const string PresentationStreamPath = "\\" + PresentationStreamPrefix;

        /// <summary>
        /// A fully-specified OlePres stream name at the root level of a compound file sports and index, hence this
        /// format.
        /// </summary>
        public const string PresentationStreamNameFormat = "\u0002OlePres{0:D3}";

        /// <summary>
        /// <see cref="PresentationStreamNameFormat" /> with the backslash prefix.
        /// </summary>
        public const string PresentationStreamPathFormat = "\\" + PresentationStreamNameFormat;

        /// <summary>
        /// Matches OlePres stream names at the root level.
        /// </summary>
        public static readonly Regex StreamPrefixRegex = new Regex("^" + Regex.Escape(PresentationStreamPath) + "\\d{3}$");

        /// <summary>
        /// Matches strictly numbered OlePres stream names at the root level (but not the unindexed one).
        /// </summary>
        public static readonly Regex StreamNameRegex = new Regex("^" + Regex.Escape(PresentationStreamPath) + "\\d{3}$");

        public readonly string StreamName;
        public readonly ClipboardFormatName PresentationHeader;
        public readonly PropertyDictionary TargetDevice;
        public readonly int Aspect;
        public readonly int Advf;
        public readonly int Lindex;
        public readonly int Height;
        public readonly int Width;
        public readonly byte[] Data;
        public readonly IEnumerable<PropertySection> Records;

        public double AspectRatio
        {
            get
            {
                // Computed in double, so a Height of 0 gives infinity or NaN rather than an
                // exception; Width 400 and Height 300 give about 1.333.
                return (double) Width / (double) Height;
            }
        }

        /// <summary>
        /// Parses in order: format name, target device block, display fields, data, then an
        /// optional trailing record table. path is the name without its backslash.
        /// </summary>
        internal PresentationStream(OleObjectReader oleReader, string path)
        {
            StreamName = path;
            byte[] array = oleReader.GetStreamBytes(path);
            if( array == null )
            {
                throw new IOException("OleStream " + path + " doesn't exist.");
            }

            BinaryReader reader = new BinaryReader(new MemoryStream(array));

            PresentationHeader = new ClipboardFormatName(reader, false);
            // Saved before the size field so the end of the target device block is found from its
            // declared size, not from how much PropertyDictionary consumed.
            long position = reader.BaseStream.Position;
            int num = reader.ReadInt32();
            // position is taken before the size is read, so the size counts its own four bytes: 4
            // means an empty block, and anything smaller is rejected.
            if( num < 4 )
            {
                throw new IOException("Invalid OlePres target device size.");
            }

            if( num > 4 )
            {
                TargetDevice = new PropertyDictionary(reader);
                // With a size of 20, the next field is read at position + 20, 16 bytes after the
                // size field, whatever the dictionary parse consumed.
                reader.BaseStream.Position = position + num;
            }
            else
            {
                TargetDevice = null;
            }

            Aspect = reader.ReadInt32();
            Advf = reader.ReadInt32();
            Lindex = reader.ReadInt32();
            // An int32 between Lindex and Height is read and discarded to keep the later fields
            // aligned.
            reader.ReadInt32();
            Height = reader.ReadInt32();
            Width = reader.ReadInt32();
            int dataSize = reader.ReadInt32();
            // Clamped to the bytes left, so an overstated dataSize gives a shorter array.
            Data = reader.ReadBytes((int) Math.Min(dataSize, reader.BaseStream.Length - reader.BaseStream.Position));

            // When 18 bytes or fewer remain after the data, there is no record table; when one is
            // present, it starts after 18 skipped bytes.
            if( reader.BaseStream.Position >= reader.BaseStream.Length - 18 )
            {
                Records = Enumerable.Empty<PropertySection>();
                return;
            }

            OleBinaryReader.SkipReaderBytes(reader, 18);
            int num4 = reader.ReadInt32();
            // The int32 after the skipped bytes must equal this marker; any other value means no
            // records.
            if( num4 != 1229865294 )
            {
                Records = Enumerable.Empty<PropertySection>();
                return;
            }

            int num5 = reader.ReadInt32();
            if( num5 == 0 )
            {
                Records = Enumerable.Empty<PropertySection>();
                return;
            }

            // Rejects negative counts and counts larger than the remaining byte count, which also
            // bounds the capacity passed to the list below.
            if( num5 < 0 || num5 > reader.BaseStream.Length - reader.BaseStream.Position )
            {
                throw new IOException("Invalid OlePres record count.");
            }

            List<PropertySection> list = new List<PropertySection>(num5);
            for( int index = 0; index < num5; index++ )
            {
                // Each PropertySection reads from the shared reader, so the records are parsed
                // back to back.
                list.Add(new PropertySection(reader));
            }

            Records = list;
        }
    }

    /// <summary>
    /// Parses the root-level Ole stream: a fixed prefix, up to three length-prefixed class id
    /// blocks, then optional trailing fields read until the stream ends.
    /// </summary>
    internal class OleStreamHeader
    {
        /// <summary>
        /// Name at the root level of the OLE compound file containing this information.
        /// </summary>
        public const string OleStreamName = "\u0001Ole";

        /// <summary>
        /// Name of a stream at the root level of an OLE compound file.
        /// </summary>
        public const string OleStreamPath = "\\" + OleStreamName;

        /// <summary>
        /// Version must equal this value exactly; any other value makes the constructor throw.
        /// </summary>
        public const int SupportedVersion = 33554433;
        public const int FlagNone = 0;
        public const int FlagSet = 1;
        public const int MaxBlockSize = 4096;
        public readonly int Version;
        public readonly int SecondaryFlag;
        public readonly int Reserved;
        public readonly ClassIdBlob PrimaryBlock;
        public readonly ClassIdBlob SecondaryBlock;
        public readonly ClassIdBlob TertiaryBlock;
        public readonly Guid? UserClassId;
        public readonly string UserType;
        public readonly FileTime PrimaryInfo;
        public readonly FileTime ExtraInfo;
        public readonly FileTime TrailerInfo;

        internal OleStreamHeader(OleObjectReader oleReader)
        {
            // The same name as OleStreamName; GetStreamBytes adds the backslash.
            byte[] array = oleReader.GetStreamBytes("\u0001Ole");
            if( array == null )
            {
                throw new IOException("OleInfo stream not present in given compound file.");
            }

            BinaryReader reader = new BinaryReader(new MemoryStream(array));

            Version = reader.ReadInt32();
            if( Version != SupportedVersion )
            {
                throw new IOException("Unsupported OleStreamHeader version.");
            }

            SecondaryFlag = reader.ReadInt32();
            Reserved = reader.ReadInt32();
            // The fourth int32 must be zero; a non-zero value throws.
            if( reader.ReadInt32() != 0 )
            {
                throw new IOException("OleStreamHeader references something in the Ole10Native stream");
            }

            PrimaryBlock = ReadBlock(reader);
            // With SecondaryFlag 0 the constructor stops here, so UserClassId, UserType and the
            // three FileTime fields stay null. UserType becomes an empty string only on the other
            // path.
            if( SecondaryFlag == 0 )
            {
                SecondaryBlock = null;
                TertiaryBlock = null;
                return;
            }

            SecondaryBlock = ReadBlock(reader);
            TertiaryBlock = ReadBlock(reader);
            UserClassId = null;
            UserType = "";
            PrimaryInfo = null;
            ExtraInfo = null;
            TrailerInfo = null;

            // From here, each optional field is read only while bytes remain, and parsing stops at
            // the first field that would start at the end of the stream, leaving the later fields
            // at their defaults.
            if( reader.BaseStream.Position == reader.BaseStream.Length )
            {
                return;
            }

            // When present, the object id must be -1.
            if( reader.ReadInt32() != -1 )
            {
                throw new IOException("Unexpected ObjectID");
            }

            if( reader.BaseStream.Position == reader.BaseStream.Length )
            {
                return;
            }

            UserClassId = OleBinaryReader.ReadGuidValue(reader.BaseStream);
            if( reader.BaseStream.Position == reader.BaseStream.Length )
            {
                return;
            }

            UserType = OleBinaryReader.ReadUnicodeString(reader.BaseStream);
            if( reader.BaseStream.Position == reader.BaseStream.Length )
            {
                return;
            }

            // An int32 between UserType and PrimaryInfo is read and discarded.
            reader.ReadInt32();
            if( reader.BaseStream.Position == reader.BaseStream.Length )
            {
                return;
            }

            PrimaryInfo = new FileTime(reader);
            if( reader.BaseStream.Position == reader.BaseStream.Length )
            {
                return;
            }

            ExtraInfo = new FileTime(reader);
            if( reader.BaseStream.Position != reader.BaseStream.Length )
            {
                TrailerInfo = new FileTime(reader);
            }
        }

        /// <summary>
        /// A zero length means no block and gives null; otherwise the length is passed on less
        /// four, so 24 becomes 20.
        /// </summary>
        private static ClassIdBlob ReadBlock(BinaryReader reader)
        {
            int num = reader.ReadInt32();
            if( num == 0 )
            {
                return null;
            }

            return new ClassIdBlob(reader, num - 4);
        }
    }
}
