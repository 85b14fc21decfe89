// Stand-in for Spire.Pdf's text search (Spire.Pdf.Texts), which no registry serves: finds text
// on a page through PdfPig, with its bounds (points from the page's top left) and its line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UglyToad.PdfPig.Content;

namespace Spire.Pdf.Texts
{
    /// <summary>
    /// A match is sought only within one line of words joined by single spaces, and Text is widened
    /// to the whole words it touches, unlike Spire.Pdf, whose fragments give the matched text
    /// itself.
    /// </summary>
    public class PdfTextFragment
    {
        /// <summary>The whole words that hold the match.</summary>
        public string Text { get; internal set; }
        public string LineText { get; internal set; }
        public RectangleF[] Bounds { get; internal set; }
    }

    public class PdfTextFinder
    {
        private readonly PdfPageBase m_page;

        public PdfTextFinder(PdfPageBase page)
        {
            m_page = page;
        }

        public List<PdfTextFragment> Find(string text)
        {
            var result = new List<PdfTextFragment>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            Page page = m_page.Document.GetTextPage(m_page.Index);
            var box = page.MediaBox.Bounds;
            foreach (List<Word> line in Lines(page.GetWords()))
            {
                string lineText = string.Join(" ", line.Select(w => w.Text));
                var starts = new int[line.Count];
                for (int i = 1; i < line.Count; i++)
                {
                    starts[i] = starts[i - 1] + line[i - 1].Text.Length + 1;
                }
                int at = lineText.IndexOf(text, StringComparison.Ordinal);
                while (at >= 0)
                {
                    // Widen the match to the whole words that it touches.
                    int first = Array.FindLastIndex(starts, s => s <= at);
                    int last = Array.FindLastIndex(starts, s => s < at + text.Length);
                    int end = starts[last] + line[last].Text.Length;
                    var words = line.Skip(first).Take(last - first + 1).ToList();
                    double left = words.Min(w => w.BoundingBox.Left);
                    double right = words.Max(w => w.BoundingBox.Right);
                    double top = words.Max(w => w.BoundingBox.Top);
                    double bottom = words.Min(w => w.BoundingBox.Bottom);
                    result.Add(new PdfTextFragment
                    {
                        Text = lineText.Substring(starts[first], end - starts[first]),
                        LineText = lineText,
                        Bounds = new[] { new RectangleF((float)(left - box.Left), (float)(box.Top - top), (float)(right - left), (float)(top - bottom)) }
                    });
                    at = end < lineText.Length ? lineText.IndexOf(text, end, StringComparison.Ordinal) : -1;
                }
            }
            return result;
        }

        /// <summary>Words grouped by baseline, top line first, each line left to right.</summary>
        private static IEnumerable<List<Word>> Lines(IEnumerable<Word> words)
        {
            var lines = new List<List<Word>>();
            foreach (Word word in words.OrderByDescending(w => w.Letters[0].StartBaseLine.Y))
            {
                List<Word> line = lines.LastOrDefault();
                double baseline = word.Letters[0].StartBaseLine.Y;
                if (line == null || Math.Abs(line[0].Letters[0].StartBaseLine.Y - baseline) > word.BoundingBox.Height / 2)
                {
                    lines.Add(line = new List<Word>());
                }
                line.Add(word);
            }
            return lines.Select(l => l.OrderBy(w => w.BoundingBox.Left).ToList());
        }
    }
}
