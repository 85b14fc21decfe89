/*
 * Builds a PDF dictionary holding a CID font's registry and ordering as literal strings and its
 * supplement as an integer, each under a key obtained from StringDecoder.
 */
using QUAVIRA.Pdf;

namespace Pdf.Fonts.CidInfo
{
    /// <summary>
    /// PDF CIDSystemInfo dictionary.
    /// </summary>
    internal class CidSystemInfoDictionary : PdfDictionary
    {
        public CidSystemInfoDictionary(string registry, string ordering, int supplement)
        {
            this[StringDecoder.N3YL6ZSVcK(1026)] = new PdfLiteralString(registry);
            this[StringDecoder.N3YL6ZSVcK(1046)] = new PdfLiteralString(ordering);
            this[StringDecoder.N3YL6ZSVcK(1066)] = new PdfInt(supplement);
        }
    }
}
