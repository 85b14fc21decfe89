using System.IO;
using System.Linq;
using QUAVIRA.IO;
using Xunit;

namespace QUAVIRA.Tests.IO
{
    public class PagedMemoryStreamTests
    {
        [Fact]
        public void BytesCrossPageBoundariesAndCopiesStayApart()
        {
            byte[] data = Enumerable.Range(0, 20).Select(i => (byte)(i + 1)).ToArray();
            var source = new MemoryStream(data) { Position = 3 };
            // Pages of 8 bytes: the 10 bytes taken from position 3 span two pages.
            var stream = new PagedMemoryStream(source, 10, 8, new MemoryPageCache(8));
            Assert.Equal(13, source.Position);
            Assert.Equal(10, stream.Length);
            Assert.Equal(2, stream.Pages.Count);
            var read = new byte[12];
            Assert.Equal(10, stream.Read(read, 0, 12));
            Assert.Equal(data.Skip(3).Take(10), read.Take(10));

            // A write past the end leaves a zero gap and grows the stream.
            stream.Position = 12;
            stream.Write(new byte[] { 99 }, 0, 1);
            Assert.Equal(13, stream.Length);
            stream.Position = 10;
            Assert.Equal(0, stream.ReadByte());
            Assert.Equal(0, stream.ReadByte());
            Assert.Equal(99, stream.ReadByte());
            Assert.Equal(-1, stream.ReadByte());

            // A clone is written without changing the original; a view reads from its own position.
            PagedMemoryStream clone = stream.Clone();
            clone.Position = 0;
            clone.WriteByte(50);
            Assert.Equal(4, new PagedMemoryStream(stream).ReadByte());

            // Shortening clears what is cut off, so lengthening again reads zeros.
            stream.SetLength(5);
            stream.SetLength(9);
            stream.Position = 4;
            Assert.Equal(new byte[] { 8, 0, 0, 0, 0 }, Enumerable.Range(0, 5).Select(_ => (byte)stream.ReadByte()).ToArray());
        }
    }
}
