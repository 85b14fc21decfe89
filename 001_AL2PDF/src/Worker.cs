/*
 * Adds clickable link annotations to a PDF from a tab-separated links file and saves the result
 * back over the same file. Add_Links_To_PDF loads the whole document, then for each page walks
 * every line of the links file and keeps the lines whose page index matches. It hands each kept
 * line, by type code, to a handler: symbol and wire lines search the page for their text and link
 * each match to a target page, free page lines link a fixed rectangle to a target page, and free
 * external lines put a URI link on a rectangle.
 */
using Spire.Pdf;
using Spire.Pdf.Actions;
using Spire.Pdf.Annotations;
using Spire.Pdf.Annotations.Appearance;
using Spire.Pdf.Fields;
using Spire.Pdf.General;
using Spire.Pdf.Graphics;
using Spire.Pdf.Texts;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Drawing;
namespace AL2PDF
{
    class Worker
    {
        /// <summary>
        /// Codes read from the first field of a links line; pdf_link_none has no handler and is
        /// rejected like any undefined code.
        /// </summary>
        enum Pdf_link_type
        {
            pdf_link_none = 0,
            pdf_link_symbol = 1,
            pdf_link_wire = 2,
            pdf_link_free_page = 3,
            pdf_link_free_external = 4
        }
        /// <summary>
        /// Returns true after saving over as_file_pdf, or false after saving a copy under a _new
        /// name when the first save throws. Malformed lines, unknown types and load failures throw
        /// to the caller.
        /// </summary>
        public static bool Add_Links_To_PDF(string as_file_pdf, string as_file_links)
        {
            // Each line holds type, text, left, top, right, bottom, page and target,
            // tab-separated. The text is the search string for symbols and wires and the URL for
            // external links; the edges are in tenths of millimetres.
            string[] linksArray = System.IO.File.ReadAllLines(as_file_links);

            //Load a PDF document
            PdfDocument pdfDocument = new PdfDocument();
            pdfDocument.LoadFromFile(as_file_pdf);
            // Zero-based page counter, incremented at the top of the loop and compared with field
            // 6 of each line.
            int li_current_page = -1;

            foreach (PdfPageBase pageBase in pdfDocument.Pages)
            {
                li_current_page++;
                System.Diagnostics.Trace.WriteLine($"page {li_current_page}");

                // Every line is parsed on every page before its page is checked, so every line
                // needs at least eight fields, with integers in fields 0 and 2 to 7, or the first
                // page already throws; a blank line throws too.
                foreach (string linkLine in linksArray)
                {
                    string[] arr = linkLine.Split('\t');
                    string ls_Type = arr[0];
                    string ls_link_text = arr[1];
                    RectangleF pos = Rectangle_From_Strings(arr[2], arr[3], arr[4], arr[5]);
                    int li_target = Convert.ToInt32(arr[7]);
                    int li_link_page = Convert.ToInt32(arr[6]);

                    if (li_link_page != li_current_page)
                    {
                        continue;
                    }

                    // An undefined code still casts and reaches the default branch, whose message
                    // then shows the raw number.
                    Pdf_link_type lpdf_type = (Pdf_link_type)Convert.ToInt32(ls_Type);

                    switch (lpdf_type)
                    {
                        case Pdf_link_type.pdf_link_symbol:
                            Process_Symbol_Or_Wire(li_current_page, pdfDocument, pageBase, ls_link_text, li_target);
                            break;
                        case Pdf_link_type.pdf_link_wire:
                            Process_Symbol_Or_Wire(li_current_page, pdfDocument, pageBase, ls_link_text, li_target);
                            break;
                        case Pdf_link_type.pdf_link_free_page:
                            Process_Free_Text_To_Page(pdfDocument, pageBase, pos, li_target);
                            break;
                        case Pdf_link_type.pdf_link_free_external:
                            Process_Free_Text_To_External(pdfDocument, pageBase, pos, ls_link_text);
                            break;
                        default:
                            throw new Exception("Unknown link type: " + lpdf_type.ToString());
                    }
                }
            }

            //Save the pdf file.
            try
            {
                pdfDocument.SaveToFile(as_file_pdf);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);

                // Replace turns report.pdf into report_new.pdf; the caller learns of this only
                // through the false return.
                as_file_pdf = as_file_pdf.Replace(".pdf", "_new.pdf");
                pdfDocument.SaveToFile(as_file_pdf);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Links exact text matches on this page to the start of ai_target. A missing text or an
        /// out-of-range target skips the line with a console warning instead of failing.
        /// </summary>
        private static void Process_Symbol_Or_Wire(int ai_current_page, PdfDocument pdfDocument, PdfPageBase pageBase, string as_link_text, int ai_target)
        {
            System.Collections.Generic.List<PdfTextFragment> fragments =
            new PdfTextFinder(pageBase).Find(as_link_text);

            if (fragments.Count == 0)
            {
                Console.WriteLine($"Warning: Did not find '{as_link_text}' in page {ai_current_page}, skipping link");
                return;
            }

            if (ai_target < 0 || ai_target >= pdfDocument.Pages.Count)
            {
                Console.WriteLine($"Warning: Target page {ai_target} is out of range (0-{pdfDocument.Pages.Count - 1}), skipping link");
                return;
            }

            var action = new PdfGoToAction(new PdfDestination(pdfDocument.Pages[ai_target]));
            PdfStringFormat format = new PdfStringFormat
            {
                //Set this option to support multiple line replacement
                LineLimit = false,
            };

            //Add a link annotation over each matching fragment
            foreach (var fragment in fragments)
            {
                if (fragment.Text != as_link_text)
                {
                    //Ignore those fragments whose text is not equal to the target text
                    continue;
                }

                // A match is linked only when its whole line of text contains a slash; matches on
                // lines without one stay plain.
                if (!fragment.LineText.Contains("/"))
                {
                    continue;
                }

                // Only the first rectangle in Bounds becomes the clickable area.
                var pdfActionAnnotation = new PdfActionAnnotation(fragment.Bounds[0], action);

                //Hide the annotation border
                pdfActionAnnotation.Border.Width = 0;

                pageBase.Annotations.Add(pdfActionAnnotation);
            }
        }
        /// <summary>
        /// Its links run a script that jumps to ai_target and flashes a read-only text box over the
        /// first occurrence of the same text on the target page.
        /// </summary>
        private static void Process_Symbol_Or_Wire_With_Blink(int ai_current_page, PdfDocument pdfDocument, PdfPageBase pageBase, string as_link_text, int ai_target)
        {
            System.Collections.Generic.List<PdfTextFragment> arrivalFragments =
                new PdfTextFinder(pageBase).Find(as_link_text);

            if (arrivalFragments.Count == 0)
            {
                return;
            }

            PdfPageBase targetPage = pdfDocument.Pages[ai_target];
            System.Collections.Generic.List<PdfTextFragment> targetFragments =
            new PdfTextFinder(targetPage).Find(as_link_text);

            RectangleF targetBounds;
            if (targetFragments.Count > 0)
            {
                targetBounds = targetFragments[0].Bounds[0];
            }
            else
            {
                // When the text is absent on the target page, the flashing box falls back to a 200
                // by 20 area at the page origin.
                targetBounds = new RectangleF(0, 0, 200, 20);
            }

            // An eight-character GUID prefix keeps field names distinct across links, since the
            // script finds its field by name through getField.
            string fieldName = "blink_" + Guid.NewGuid().ToString().Substring(0, 8);

            PdfTextBoxField blinkField = new PdfTextBoxField(targetPage, fieldName);
            blinkField.Bounds = targetBounds;
            blinkField.ReadOnly = true;
            blinkField.BorderStyle = PdfBorderStyle.Solid;
            blinkField.BorderWidth = 0;
            pdfDocument.Form.Fields.Add(blinkField);

            // 使用动作的 JavaScript 脚本：跳转到目标页面，每 150ms 改变一次背景色，持续约 1.5 秒
            PdfJavaScriptAction jsAction = new PdfJavaScriptAction($@"
        this.pageNum = {ai_target}; 
        var f = this.getField('{fieldName}');
        var count = 0;
        var interval = app.setInterval(function() {{
            f.fillColor = (count % 2 == 0) ? color.yellow : color.transparent;
            count++;
            if (count > 10) app.clearInterval(interval);
        }}, 150);");

            // Every qualifying match shares one script. The interval runs eleven ticks of 150 ms,
            // about 1.65 s, filling yellow on even counts; this.pageNum is zero-based like
            // ai_target.
            foreach (PdfTextFragment fragment in arrivalFragments)
            {
                if (fragment.Text != as_link_text)
                {
                    continue;
                }
                if (!fragment.LineText.Contains("/"))
                {
                    continue;
                }

                PdfActionAnnotation linkAnnot = new PdfActionAnnotation(fragment.Bounds[0], jsAction);
                linkAnnot.Border.Width = 0;
                pageBase.Annotations.Add(linkAnnot);
            }
        }
        /// <summary>
        /// Links the given rectangle to the start of ai_target; an out-of-range target is skipped
        /// silently, with no warning, unlike the symbol handler.
        /// </summary>
        private static void Process_Free_Text_To_Page(PdfDocument pdfDocument, PdfPageBase pageBase, RectangleF a_rect, int ai_target)
        {
            if (ai_target < 0)
            {
                return;
            }
            if (ai_target >= pdfDocument.Pages.Count)
            {
                return;
            }

            var action = new PdfGoToAction(new PdfDestination(pdfDocument.Pages[ai_target]));
            PdfStringFormat format = new PdfStringFormat
            {
                //Set this option to support multiple line replacement
                LineLimit = false,
            };


            var pdfActionAnnotation = new PdfActionAnnotation(a_rect, action);

            //Hide the annotation border
            pdfActionAnnotation.Border.Width = 0;

            pageBase.Annotations.Add(pdfActionAnnotation);
        }
        /// <summary>
        /// The URL is taken verbatim from the line's text field, and this annotation keeps a
        /// visible 1-point blue border, unlike the page links.
        /// </summary>
        private static void Process_Free_Text_To_External(PdfDocument pdfDocument, PdfPageBase pageBase, RectangleF a_rect, string as_target_url)
        {

            PdfUriAnnotation link = new PdfUriAnnotation(a_rect);

            link.Uri = as_target_url;
            link.Border = new PdfAnnotationBorder(1.0f);
            link.Color = Color.Blue; 

            // Add the link (annotation) to the page
            pageBase.Annotations.Add(link);
        }
        /// <summary>
        /// Converts each edge separately, then takes width and height as differences. Edges 250,
        /// 400, 750 and 500 become 25, 40, 75 and 50 mm, then 70, 113, 212 and 141 points, giving x
        /// 70, y 113, width 142 and height 28.
        /// </summary>
        private static RectangleF Rectangle_From_Strings(string as_left, string as_top, string as_right, string as_bottom)
        {
            int li_left = Convert.ToInt32(as_left);
            int li_top = Convert.ToInt32(as_top);
            int li_right = Convert.ToInt32(as_right);
            int li_bottom = Convert.ToInt32(as_bottom);
            li_left = Tenth_MM_ToPoint(li_left);
            li_top = Tenth_MM_ToPoint(li_top);
            li_right = Tenth_MM_ToPoint(li_right);
            li_bottom = Tenth_MM_ToPoint(li_bottom);
            return new RectangleF(li_left, li_top, li_right - li_left, li_bottom - li_top);
        }
        /// <summary>
        /// Integer division drops the tenths before conversion and the cast truncates the result,
        /// so 255 and 259 both give 25 mm, which is 70.87 points and returns 70.
        /// </summary>
        private static int Tenth_MM_ToPoint(int ai_input)
        {
            PdfUnitConvertor unitCvtr = new PdfUnitConvertor();
            return (int)unitCvtr.ConvertUnits(ai_input / 10, PdfGraphicsUnit.Millimeter, PdfGraphicsUnit.Point);
        }
    }

}
