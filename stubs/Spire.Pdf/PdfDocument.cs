// Stand-in for Spire.Pdf (PdfDocument, its pages and License.LicenseProvider), which no registry
// serves: opens and saves through PDFsharp, reads text through PdfPig. Only the members that
// 001_AL2PDF calls. Callers' coordinates are points from the page's top left.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Spire.Pdf.Annotations;
using Spire.Pdf.Fields;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;
using SharpRectangle = PdfSharp.Pdf.PdfRectangle;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        private byte[] m_bytes;
        private UglyToad.PdfPig.PdfDocument m_textDocument;

        internal SharpDocument Sharp { get; private set; }

        public PdfPageCollection Pages { get; private set; }

        public PdfForm Form { get; private set; }

        public void LoadFromFile(string fileName)
        {
            // Read into memory, so that the file itself stays free to be saved over.
            m_bytes = File.ReadAllBytes(fileName);
            Sharp = PdfReader.Open(new MemoryStream(m_bytes), PdfDocumentOpenMode.Modify);
            Pages = new PdfPageCollection(this);
            Form = new PdfForm(this);
        }

        public void SaveToFile(string fileName)
        {
            Sharp.Save(fileName);
        }

        internal UglyToad.PdfPig.Content.Page GetTextPage(int index)
        {
            if (m_textDocument == null)
            {
                m_textDocument = UglyToad.PdfPig.PdfDocument.Open(m_bytes);
            }
            return m_textDocument.GetPage(index + 1);
        }
    }

    public class PdfPageCollection : IEnumerable
    {
        private readonly List<PdfPageBase> m_pages = new List<PdfPageBase>();

        internal PdfPageCollection(PdfDocument document)
        {
            for (int i = 0; i < document.Sharp.PageCount; i++)
            {
                m_pages.Add(new PdfPageBase(document, document.Sharp.Pages[i], i));
            }
        }

        public int Count => m_pages.Count;

        public PdfPageBase this[int index] => m_pages[index];

        public IEnumerator GetEnumerator() => m_pages.GetEnumerator();
    }

    public class PdfPageBase
    {
        internal PdfPageBase(PdfDocument document, SharpPage page, int index)
        {
            Document = document;
            Sharp = page;
            Index = index;
            Annotations = new PdfAnnotationCollection(this);
        }

        internal PdfDocument Document { get; }
        internal SharpPage Sharp { get; }
        internal int Index { get; }

        public PdfAnnotationCollection Annotations { get; }

        /// <summary>Top-left points to a PDF rectangle (bottom-left origin).</summary>
        internal SharpRectangle ToPdf(RectangleF r)
        {
            SharpRectangle box = Sharp.MediaBox;
            double left = box.X1 + r.Left;
            double top = box.Y2 - r.Top;
            return new SharpRectangle(new XPoint(left, top - r.Height), new XPoint(left + r.Width, top));
        }
    }
}

namespace Spire.Pdf.License
{
    public static class LicenseProvider
    {
        // The stand-in has no licence of its own to unlock: the key is taken and not used.
        public static void SetLicenseKey(string key)
        {
        }
    }
}
