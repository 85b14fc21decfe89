/*
 * Tests AL2PDF by calling its Main with a generated three-page PDF, a tab-separated links file and
 * a status XML path, then reading the result back with PdfPig. Each test gets a new temporary
 * folder holding the PDF built in the constructor, and Dispose deletes it. The PDF's first page
 * has three lines of text for label lookup. Links are checked in the input file itself, because
 * the program saves over it. The status element's text tells success from failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Actions;
using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace QUAVIRA.Tests.AL2PDF
{
    public class AL2PDFTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance for each test, so no two tests share a folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "al2pdf-" + Guid.NewGuid().ToString("N"));
        private string Pdf => Path.Combine(m_dir, "in.pdf");
        private string Status => Path.Combine(m_dir, "status.xml");

        public AL2PDFTests()
        {
            Directory.CreateDirectory(m_dir);
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // 595 by 842 points is A4; the fixed-rectangle check below depends on the 842 height.
            var page = builder.AddPage(595, 842);
            page.AddText("K1 / 3", 12, new PdfPoint(100, 700), font);
            page.AddText("K1 K10", 12, new PdfPoint(100, 600), font);   // no "/": not linked
            page.AddText("W5 / K10", 12, new PdfPoint(100, 500), font); // K10 is not exactly K1
            // Pages 2 and 3 exist only as link targets.
            builder.AddPage(595, 842);
            builder.AddPage(595, 842);
            File.WriteAllBytes(Pdf, builder.Build());
        }

        public void Dispose() => Directory.Delete(m_dir, true);

        private void Run(params string[] links)
        {
            string linksFile = Path.Combine(m_dir, "links.txt");
            File.WriteAllLines(linksFile, links);
            RunMain(Pdf, linksFile, Status);
        }

        /// <summary>
        /// Main is not public, so it is found by reflection on the assembly that holds
        /// AL2PDF.Helper. An exception thrown inside it reaches the test wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static void RunMain(params string[] args) =>
            typeof(global::AL2PDF.Helper).Assembly.GetType("AL2PDF.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });

        private string StatusText => XDocument.Load(Status).Root.Element("status").Value;

        /// <summary>
        /// The first K1 word's box is returned so that the label link's rectangle can be compared
        /// with it.
        /// </summary>
        private Annotation[] Links(out PdfRectangle k1)
        {
            using (var doc = PdfDocument.Open(Pdf))
            {
                var page = doc.GetPage(1);
                k1 = page.GetWords().First(w => w.Text == "K1").BoundingBox;
                return page.GetAnnotations().ToArray();
            }
        }

        private static int TargetPage(Annotation a) => ((GoToAction)a.Action).Destination.PageNumber;

        [Fact]
        public void EachLinkTypeIsAddedAndStatusIsOk()
        {
            // The last field is the target page counted from zero, as the assertions show: 2 leads
            // to page 3 and 1 to page 2. Type 3 takes its rectangle from the four numbers, in
            // tenths of a millimetre.
            Run("1\tK1\t0\t0\t0\t0\t0\t2",
                "2\tW5\t0\t0\t0\t0\t0\t1",
                "3\t-\t100\t200\t500\t300\t0\t1",
                "4\thttps://example.org/a\t100\t400\t500\t500\t0\t0");

            Assert.Equal("ok", StatusText);
            Annotation[] links = Links(out PdfRectangle k1);
            Assert.Equal(4, links.Length);
            Assert.All(links, a => Assert.Equal(AnnotationType.Link, a.Type));

            Annotation label = links[0];
            Assert.Equal(3, TargetPage(label));
            Assert.Equal(k1.Left, label.Rectangle.Left, 2);
            Assert.Equal(k1.Top, label.Rectangle.Top, 2);
            Assert.Equal(k1.Bottom, label.Rectangle.Bottom, 2);
            // Label links get a zero border, while the web link below keeps width 1.
            Assert.Equal(0, label.Border.BorderWidth);
            Assert.Equal(2, TargetPage(links[1]));

            // 10, 20, 50 and 30 mm, truncated to whole points, from the top left of an 842 pt page.
            Annotation fixedRect = links[2];
            Assert.Equal(2, TargetPage(fixedRect));
            // For example, 50 mm is 141.73 pt, giving 141 on the right, and 30 mm is 85.04 pt,
            // giving 842 − 85 = 757 at the bottom.
            Assert.Equal(new[] { 28.0, 757, 141, 786 },
                new[] { fixedRect.Rectangle.Left, fixedRect.Rectangle.Bottom, fixedRect.Rectangle.Right, fixedRect.Rectangle.Top });

            Annotation web = links[3];
            Assert.Equal("https://example.org/a", ((UriAction)web.Action).Uri);
            Assert.Equal(1, web.Border.BorderWidth);
        }

        [Fact]
        public void WrongArgumentCountWritesNoStatus()
        {
            // With four arguments instead of three, Main must stop before it writes a status file.
            RunMain(Pdf, Pdf, Status, "extra");
            Assert.False(File.Exists(Status));
        }

        [Fact]
        public void UnknownTypeFailsIntoStatusAndMissingLabelAddsNothing()
        {
            Run("9\tK1\t0\t0\t0\t0\t0\t1");
            Assert.Contains("Unknown link type: 9", StatusText);

            // This run writes to the same PDF as the failed one, so the empty result also shows
            // the unknown type left no link behind.
            Run("1\tK7\t0\t0\t0\t0\t0\t1");
            Assert.Equal("ok", StatusText);
            Assert.Empty(Links(out _));
        }
    }
}
