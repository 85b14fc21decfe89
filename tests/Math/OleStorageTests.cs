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
            // 10000 bytes fill 19 sectors of 512 and 272 bytes of a twentieth.
            byte[] big = Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray();
            MemoryStream file = new MemoryStream();
            // Reading starts only after the root is disposed, once the file holds both streams.
            // LeaveOpen keeps the memory stream open past that point.
            using (RootStorage root = RootStorage.Create(file, Version.V3, StorageModeFlags.LeaveOpen))
            {
                using (CfbStream stream = root.CreateStream("CONTENTS"))
                    stream.Write(small, 0, small.Length);
                using (CfbStream stream = root.CreateStream("Big"))
                    stream.Write(big, 0, big.Length);
            }

            OleObjectReader reader = new OleObjectReader(file.ToArray(), 0);
            Assert.Equal(small, reader.GetStreamBytes("CONTENTS"));
            // A leading backslash names the same stream from the root.
            Assert.Equal(big, reader.GetStreamBytes("\\Big"));
            Assert.True(reader.ContainsStream(OleObjectReader.ContentsStreamPath));
            // An absent stream gives null, not an exception.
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
            // The deleted name reads as absent, not as its old 10 bytes.
            Assert.Null(reader.GetStreamBytes("Gone"));
        }
    }
}
