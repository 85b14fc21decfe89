using QUAVIRA.Pdf;
using QUAVIRA.Pdf.Filter;

namespace PdfFilters {
    /// <summary>
    /// Represents the DCT (&gt;&gt;Filter /DCTDecode) filter, which is not supported.
    /// </summary>
    internal class UnsupportedFilter : IFilter {
        /// <summary>
        /// Always fails, because the filter is not supported.
        /// </summary>
        public UnsupportedFilter() {
            // Construction always throws, so no instance ever exists and the members below only
            // satisfy the IFilter contract.
            throw new UnsupportedFilterException("DCT Filter");
        }

        /// <summary>
        /// Get the name of this compression filter, i.e. /DCTDecode.
        /// </summary>
        public IPdfObject Name {
            get {
                // A new PdfName is built on each read; callers get a distinct object each time.
                return new PdfName("DCTDecode");
            }
        }

        /// <summary>
        /// Get the decode parameters, /DecodeParams for this filter invocation.
        /// </summary>
        public IPdfObject DecodeParameters {
            get {
                return PdfNull.Null;
            }
        }

        /// <summary>
        /// Return true if there are decode parameters.
        /// </summary>
        public bool HasDecodeParameters {
            get {
                // Kept consistent with DecodeParameters, which returns the PDF null object.
                return false;
            }
        }

        /// <summary>
        /// Encode c.
        /// </summary>
        /// <param name="c">Data to encode.</param>
        /// <returns>The data, unchanged.</returns>
        public ByteBuffer Encode(ByteBuffer c) {
            // No transformation is applied; the input buffer itself is returned.
            return c;
        }
    }
}
