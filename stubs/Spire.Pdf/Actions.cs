// Stand-in for Spire.Pdf's actions and destinations (Spire.Pdf.Actions, Spire.Pdf.General), which
// no registry serves: each one becomes a PDF action dictionary written through PDFsharp.
using PdfSharp.Pdf;
using Spire.Pdf.General;

namespace Spire.Pdf.Actions
{
    public abstract class PdfAction
    {
        internal abstract PdfDictionary ToDictionary(PdfDocument document);
    }

    /// <summary>Jumps to a page of the same document.</summary>
    public class PdfGoToAction : PdfAction
    {
        private readonly PdfDestination m_destination;

        public PdfGoToAction(PdfDestination destination)
        {
            m_destination = destination;
        }

        internal override PdfDictionary ToDictionary(PdfDocument document)
        {
            var action = new PdfDictionary(document.Sharp);
            action.Elements.SetName("/S", "/GoTo");
            action.Elements["/D"] = new PdfArray(document.Sharp, m_destination.Page.Sharp.Reference, new PdfName("/Fit"));
            return action;
        }
    }

    /// <summary>Runs a script in the viewer.</summary>
    public class PdfJavaScriptAction : PdfAction
    {
        private readonly string m_script;

        public PdfJavaScriptAction(string script)
        {
            m_script = script;
        }

        internal override PdfDictionary ToDictionary(PdfDocument document)
        {
            var action = new PdfDictionary(document.Sharp);
            action.Elements.SetName("/S", "/JavaScript");
            action.Elements.SetString("/JS", m_script);
            return action;
        }
    }
}

namespace Spire.Pdf.General
{
    public class PdfDestination
    {
        public PdfDestination(PdfPageBase page)
        {
            Page = page;
        }

        internal PdfPageBase Page { get; }
    }
}
