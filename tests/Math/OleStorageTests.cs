/*
 * Writes small compound files into memory with OpenMcdf's RootStorage and reads them back through
 * OleObjectReader. The tests check stream contents by name, lookups of streams that are absent or
 * deleted, and the parsing of a presentation stream. Each test builds its file in a MemoryStream
 * that stays open after the root is disposed, then gives the stream's bytes to the reader.
 */
using System.IO;
using System.Linq;
using OpenMcdf;
using Storage.Windows.Ole;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    public class OleStorageTests
    {
        [Fact]
        public void CompoundFileStreamsReadBackFromMiniAndRegularSectors()
        {
            // A short stream lies in the mini stream (under 4096 bytes), a long one in 512 byte
            // sectors chained through the FAT.
            byte[] small = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            // 10000 bytes is past the 4096-byte mini stream cutoff, so this stream uses regular
            // sectors; i * 7 wraps modulo 256 when cast to byte.
            byte[] big = Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray();
            MemoryStream file = new MemoryStream();
            // LeaveOpen keeps the MemoryStream open when the root is disposed; its bytes are taken
            // only after the using block ends.
            using (RootStorage root = RootStorage.Create(file, Version.V3, StorageModeFlags.LeaveOpen))
            {
                using (CfbStream stream = root.CreateStream("CONTENTS"))
                    stream.Write(small, 0, small.Length);
                using (CfbStream stream = root.CreateStream("Big"))
                    stream.Write(big, 0, big.Length);
            }

            OleObjectReader reader = new OleObjectReader(file.ToArray(), 0);
            Assert.Equal(small, reader.GetStreamBytes("CONTENTS"));
            // A name with a leading backslash resolves the same as a bare name.
            Assert.Equal(big, reader.GetStreamBytes("\\Big"));
            Assert.True(reader.ContainsStream(OleObjectReader.ContentsStreamPath));
            // An absent stream gives null rather than an exception.
            Assert.Null(reader.GetStreamBytes("Missing"));
        }

        [Fact]
        public void StreamBehindADeletedEntryReadsBack()
        {
            // Deleting a stream leaves an unused entry between the root and the entry that stays.
            byte[] kept = Enumerable.Range(0, 50).Select(i => (byte)(i + 1)).ToArray();
            MemoryStream file = new MemoryStream();
            using (RootStorage root = RootStorage.Create(file, Version.V3, StorageModeFlags.LeaveOpen))
            {
                using (CfbStream stream = root.CreateStream("Gone"))
                    stream.Write(kept, 0, 10);
                using (CfbStream stream = root.CreateStream("Kept"))
                    stream.Write(kept, 0, kept.Length);
                root.Delete("Gone");
            }

            OleObjectReader reader = new OleObjectReader(file.ToArray(), 0);
            Assert.Equal(kept, reader.GetStreamBytes("Kept"));
            // The deleted name gives null, like any absent stream.
            Assert.Null(reader.GetStreamBytes("Gone"));
        }

        [Fact]
        public void RootLevelPresentationStreamReadsBack()
        {
            // An OlePres stream: standard clipboard format 3, a bare target device, aspect, advf,
            // lindex, a reserved word, height, width and four data bytes.
            MemoryStream data = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(data);
            // BinaryWriter writes each int little-endian, so the last value, 0x04030201, becomes
            // the bytes 1, 2, 3, 4 that Data must return; height 100 is written before width 200.
            foreach (int value in new[] { -1, 3, 4, 1, 0, -1, 0, 100, 200, 4, 0x04030201 })
                writer.Write(value);
            MemoryStream file = new MemoryStream();
            using (RootStorage root = RootStorage.Create(file, Version.V3, StorageModeFlags.LeaveOpen))
            {
                using (CfbStream stream = root.CreateStream("\u0002OlePres000"))
                    stream.Write(data.ToArray(), 0, (int)data.Length);
            }

            OleObjectReader reader = new OleObjectReader(file.ToArray(), 0);
            // Index 0 picks the first numbered presentation stream. There is only one, so index 1
            // gives null.
            PresentationStream presentation = reader.GetPresentation(0);
            Assert.Equal(200, presentation.Width);
            Assert.Equal(100, presentation.Height);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, presentation.Data);
            Assert.Null(reader.GetPresentation(1));
        }

        [Fact]
        public void NumberedPresentationStreamNamesMatch()
        {
            // GetPresentations keeps the root-level paths that this expression matches.
            Assert.Matches(PresentationStream.StreamNameRegex, "\\\u0002OlePres000");
            // Without the trailing number the name does not match.
            Assert.DoesNotMatch(PresentationStream.StreamNameRegex, "\\\u0002OlePres");
        }
    }
}
