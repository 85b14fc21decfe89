// Stand-in for Spire.Pdf's form fields (Spire.Pdf.Fields), which no registry serves: a text box
// becomes a text field widget on its page and in the document's AcroForm, written through PDFsharp.
using System.Drawing;
using PdfSharp.Pdf;

namespace Spire.Pdf.Fields
{
    /// <summary>
    /// Only a solid border exists in this stub, and Add writes every text box with a solid border
    /// whatever BorderStyle holds, unlike Spire.Pdf, whose text boxes also take dashed, beveled,
    /// inset and underline borders.
    /// </summary>
    public enum PdfBorderStyle
    {
        Solid
    }

    public class PdfForm
    {
        internal PdfForm(PdfDocument document)
        {
            Fields = new PdfFormFieldCollection(document);
        }

        public PdfFormFieldCollection Fields { get; }
    }

    public class PdfFormFieldCollection
    {
        private readonly PdfDocument m_document;

        internal PdfFormFieldCollection(PdfDocument document)
        {
            m_document = document;
        }

        public void Add(PdfTextBoxField field)
        {
            var doc = m_document.Sharp;
            var widget = new PdfDictionary(doc);
            widget.Elements.SetName("/Type", "/Annot");
            widget.Elements.SetName("/Subtype", "/Widget");
            widget.Elements.SetName("/FT", "/Tx");
            widget.Elements.SetString("/T", field.Name);
            widget.Elements.SetRectangle("/Rect", field.Page.ToPdf(field.Bounds));
            widget.Elements.SetInteger("/Ff", field.ReadOnly ? 1 : 0);
            var border = new PdfDictionary(doc);
            border.Elements.SetName("/S", "/S");
            border.Elements["/W"] = new PdfReal(field.BorderWidth);
            widget.Elements["/BS"] = border;
            widget.Elements.SetReference("/P", field.Page.Sharp);
            doc.Internals.AddObject(widget);
            field.Page.Sharp.Annotations.Elements.Add(widget.Reference);

            PdfDictionary catalog = doc.Internals.Catalog;
            PdfDictionary form = catalog.Elements.GetDictionary("/AcroForm");
            if (form == null)
            {
                form = new PdfDictionary(doc);
                doc.Internals.AddObject(form);
                catalog.Elements.SetReference("/AcroForm", form);
            }
            PdfArray fields = form.Elements.GetArray("/Fields");
            if (fields == null)
            {
                fields = new PdfArray(doc);
                form.Elements["/Fields"] = fields;
            }
            fields.Elements.Add(widget.Reference);
        }
    }

    public class PdfTextBoxField
    {
        public PdfTextBoxField(PdfPageBase page, string name)
        {
            Page = page;
            Name = name;
        }

        internal PdfPageBase Page { get; }
        internal string Name { get; }

        public RectangleF Bounds { get; set; }
        public bool ReadOnly { get; set; }
        public PdfBorderStyle BorderStyle { get; set; }
        public float BorderWidth { get; set; }
    }
}
