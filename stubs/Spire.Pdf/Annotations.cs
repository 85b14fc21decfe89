// Stand-in for Spire.Pdf's annotations (Spire.Pdf.Annotations, .Annotations.Appearance), which no
// registry serves: each annotation becomes a PDF link annotation written through PDFsharp.
using System.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using Spire.Pdf.Actions;
using Spire.Pdf.Annotations.Appearance;

namespace Spire.Pdf.Annotations
{
    /// <summary>
    /// Every annotation here becomes a PDF link annotation, and PdfAnnotationBorder keeps only a
    /// width, unlike Spire.Pdf's border, which also has horizontal and vertical corner radii.
    /// </summary>
    public abstract class PdfAnnotation
    {
        protected PdfAnnotation(RectangleF rect)
        {
            Bounds = rect;
        }

        internal RectangleF Bounds { get; }

        public PdfAnnotationBorder Border { get; set; } = new PdfAnnotationBorder(1f);

        internal abstract void WriteTo(PdfLinkAnnotation link, PdfPageBase page);
    }

    public class PdfAnnotationCollection
    {
        private readonly PdfPageBase m_page;

        internal PdfAnnotationCollection(PdfPageBase page)
        {
            m_page = page;
        }

        public void Add(PdfAnnotation annotation)
        {
            var link = new PdfLinkAnnotation(m_page.Document.Sharp);
            link.Elements.SetRectangle("/Rect", m_page.ToPdf(annotation.Bounds));
            var width = new PdfReal(annotation.Border.Width);
            link.Elements["/Border"] = new PdfArray(m_page.Document.Sharp, new PdfInteger(0), new PdfInteger(0), width);
            // Without a /BS of its own, PDFsharp writes one of width 0, which viewers take over /Border.
            var style = new PdfDictionary(m_page.Document.Sharp);
            style.Elements["/W"] = width;
            link.Elements["/BS"] = style;
            annotation.WriteTo(link, m_page);
            m_page.Sharp.Annotations.Add(link);
        }
    }

    /// <summary>A link whose click runs an action.</summary>
    public class PdfActionAnnotation : PdfAnnotation
    {
        private readonly PdfAction m_action;

        public PdfActionAnnotation(RectangleF rect, PdfAction action) : base(rect)
        {
            m_action = action;
        }

        internal override void WriteTo(PdfLinkAnnotation link, PdfPageBase page)
        {
            link.Elements["/A"] = m_action.ToDictionary(page.Document);
        }
    }

    /// <summary>A web link.</summary>
    public class PdfUriAnnotation : PdfAnnotation
    {
        public PdfUriAnnotation(RectangleF rect) : base(rect)
        {
        }

        public string Uri { get; set; }

        public Color Color { get; set; }

        internal override void WriteTo(PdfLinkAnnotation link, PdfPageBase page)
        {
            var action = new PdfDictionary(page.Document.Sharp);
            action.Elements.SetName("/S", "/URI");
            action.Elements.SetString("/URI", Uri);
            link.Elements["/A"] = action;
            if (!Color.IsEmpty)
            {
                link.Elements["/C"] = new PdfArray(page.Document.Sharp,
                    new PdfReal(Color.R / 255.0), new PdfReal(Color.G / 255.0), new PdfReal(Color.B / 255.0));
            }
        }
    }
}

namespace Spire.Pdf.Annotations.Appearance
{
    public class PdfAnnotationBorder
    {
        public PdfAnnotationBorder(float width)
        {
            Width = width;
        }

        public float Width { get; set; }
    }
}
