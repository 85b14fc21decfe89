using System.IO;
using System.IO.Compression;
using QUAVIRA.Pdf;

namespace PdfFilters {
    /// <summary>
    /// The Flate (&gt;&gt;Filter /FlateDecode) filter: deflated data in the zlib format.
    /// </summary>
    internal class FlateFilter : IFilter {
        /// <summary>
        /// Get the name of this compression filter, i.e. /FlateDecode.
        /// </summary>
        public IPdfObject Name {
            get {
                return new PdfName("FlateDecode");
            }
        }

        /// <summary>
        /// Get the decode parameters: none.
        /// </summary>
        public IPdfObject DecodeParameters {
            get {
                return PdfNull.Null;
            }
        }

        public bool HasDecodeParameters {
            get {
                return false;
            }
        }

        /// <summary>
        /// The zlib stream of <paramref name="data"/>: a header, the deflated bytes and the
        /// Adler-32 checksum of the data.
        /// </summary>
        public ByteBuffer Encode(ByteBuffer data) {
            MemoryStream result = new MemoryStream();
            // Deflate, 32K window, default compression, no dictionary.
            result.WriteByte(0x78);
            result.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(result, CompressionMode.Compress, true)) {
                deflate.Write(data.Data, 0, data.Length);
            }
            uint a = 1, b = 0;
            for (int i = 0; i < data.Length; i++) {
                a = (a + data.Data[i]) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            for (int shift = 24; shift >= 0; shift -= 8) {
                result.WriteByte((byte)(adler >> shift));
            }
            return new ByteBuffer(result.GetBuffer(), (int)result.Length);
        }
    }
}
