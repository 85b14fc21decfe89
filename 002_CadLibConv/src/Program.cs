/*
 * Converts a DWG or DXF drawing into the format named on the command line. Main parses the
 * options, then reads the model, choosing the reader by the input file's extension. It then takes
 * one of three paths. PDF is written as one page per layout, and the ps and svg values go through
 * an SvgExporter. DXF and DWG are written straight back out. Every other format is rendered to a
 * bitmap per layout, and the list of written file paths is saved to a .txt file next to the
 * destination.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Net.Mime;
using System.Text.RegularExpressions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace CadLibConv
{
    enum ConvertFormat
    {
        pdf,
        bmp,
        jpg,
        tif,
        png,
        gif,
        dwg,
        dxf,
        ps,
        svg
    }

    class Program
    {
        /// <summary>
        /// Builds a regex character class from the platform's invalid file-name and path
        /// characters, escaped so they match literally. Each occurrence is replaced with
        /// replaceChar, so "a/b" with "_" becomes "a_b".
        /// </summary>
        public static string RemoveInvalidFilePathCharacters(string filename, string replaceChar)
        {
            string regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            Regex r = new Regex($"[{Regex.Escape(regexSearch)}]");
            return r.Replace(filename, replaceChar);
        }
        static void Main(string[] args)
        {
            Options options = new Options();
            // The factory returns the already-created instance, so the parsed values land in
            // options. Any result other than Parsed ends the process with exit code -1.
            if (CommandLine.Parser.Default.ParseArguments(() => options, args).Tag != CommandLine.ParserResultType.Parsed)
            {
                Console.Error.WriteLine("Command line is invalid");
                Environment.Exit(-1);
            }

            string src = options.Src;
            string dest = options.Dest;
            DxfModel model = null;
            try
            {
                // The extension comparison ignores case, so ".DWG" counts. Any other extension,
                // including none, is read as DXF.
                if (string.Compare(Path.GetExtension(src), ".dwg", true) == 0)
                    model = DwgReader.Read(src);
                else
                    model = DxfReader.Read(src);
            }
            catch (Exception ex)
            {
                // A read failure exits with code 1, so the code below never runs with a null
                // model.
                Console.Error.WriteLine($"Error occurred: { ex.Message }");
                Environment.Exit(1);
            }

            if (options.format == ConvertFormat.pdf || options.format == ConvertFormat.ps || options.format == ConvertFormat.svg)
            {
                using (Stream destStream = File.Create(dest))
                {
                    if (options.format == ConvertFormat.pdf)
                    {
                        PdfExporter pdfExporter = new PdfExporter(destStream);
                        PaperSize paperSize = PaperSizes.GetPaperSize(PaperKind.Letter);
                        // Dividing by 100 treats the paper size as hundredths of an inch, giving
                        // inches. Later multiplying by 72 turns inches into PDF points.
                        float page_width = paperSize.Width / 100.0f;
                        float page_height = paperSize.Height / 100.0f;
                        float marginInInches = 0.5f;
                        int index = 1;
                        bool useWorldSpace = false;
                        foreach (var layout in model.Layouts)
                        {
                            Console.WriteLine($"Layout {index++}: {layout.Name}");
                            BoundsCalculator boundsCalculator = new BoundsCalculator();
                            boundsCalculator.GetBounds(model, layout);
                            Bounds3D bounds = boundsCalculator.Bounds;
                            // A NaN or infinite centre means the layout gave no usable bounds. The
                            // code then measures the whole model, draws a single world-space page
                            // and leaves the loop.
                            if (double.IsNaN(bounds.Center.X) || double.IsInfinity(bounds.Center.X))
                            {
                                boundsCalculator.GetBounds(model);
                                bounds = boundsCalculator.Bounds;
                                useWorldSpace = true;
                            }
                            double scale;
                            // Fits the drawing's bounds into the page minus a half-inch margin, in
                            // points. The point at the drawing's centre X and top Y is pinned to
                            // the page's top centre. With a page of 8.5 x 11 inches, the area runs
                            // from (36,36) to (576,756) and the anchor sits at (306,756). The
                            // scale that comes out is passed to the layout page.
                            Matrix4D transform = DxfUtil.GetScaleTransform(bounds.Corner1, bounds.Corner2,
                                new Point3D(bounds.Center.X, bounds.Corner2.Y, 0),
                                new Point3D(
                                    new Vector3D(marginInInches, marginInInches, 0) * 72),
                                new Point3D(
                                    new Vector3D(
                                        page_width - marginInInches,
                                        page_height - marginInInches, 0) * 72),
                                new Point3D(
                                        new Vector3D(page_width / 2, 
                                        page_height - marginInInches, 0) * 72), out scale);
                            if (useWorldSpace)
                            {
                                pdfExporter.DrawPage(model, GraphicsConfig.WhiteBackgroundCorrectForBackColor,
                                    transform, paperSize);
                                // The world-space page already holds the whole model, so no
                                // further layout pages are drawn.
                                break;
                            }

                            pdfExporter.DrawPage(model, GraphicsConfig.WhiteBackgroundCorrectForBackColor,
                                transform, scale, layout,
                                null, paperSize);
                        }
                        // The document is finished while destStream is still open, inside the
                        // using block.
                        pdfExporter.EndDocument();
                    }
                    else
                    {
                        BoundsCalculator boundsCalculator = new BoundsCalculator();
                        boundsCalculator.GetBounds(model);
                        Bounds3D bounds = boundsCalculator.Bounds;
                        PaperSize paperSize = PaperSizes.GetPaperSize(PaperKind.A4);
                        // Multiplying hundredths of an inch by 2.54 gives tenths of a millimetre.
                        // The 200-unit margin is therefore 20 mm.
                        float page_width = paperSize.Width * 0.0254f * 100;
                        float page_height = paperSize.Height * 0.0254f * 100;
                        float marginInStandardPaperUnits = 200;
                        // The target Y values are flipped compared with the PDF branch. The first
                        // corner goes to page_height minus the margin, and the top-centre anchor
                        // goes to y = margin.
                        Matrix4D transform = DxfUtil.GetScaleTransform(bounds.Corner1, bounds.Corner2,
                            new Point3D(bounds.Center.X, bounds.Corner2.Y, 0),
                            new Point3D(marginInStandardPaperUnits, page_height - marginInStandardPaperUnits, 0),
                            new Point3D(page_width - marginInStandardPaperUnits,
                                marginInStandardPaperUnits, 0),
                            new Point3D(page_width / 2, marginInStandardPaperUnits, 0));
                        // Draws with a line width of 2, no background rectangle, and no SVG groups
                        // per CAD layer.
                        var exporter = new SvgExporter(destStream, paperSize)
                        {
                            LineWidth = 2,
                            WriteBackgroundRectangle = false,
                            ExportCadLayersAsSvgGroups = false
                        };
                        exporter.Draw(model, GraphicsConfig.WhiteBackgroundCorrectForBackColor, transform);
                    }
                }
            }
            else if (options.format == ConvertFormat.dxf || options.format == ConvertFormat.dwg)
            {
                // The model is written out to the destination path as it was read, with no layout
                // handling.
                if (options.format == ConvertFormat.dxf)
                    DxfWriter.Write(options.Dest, model);
                else
                    DwgWriter.Write(options.Dest, model);
            }
            else
            {
                int index = 0;
                // Keeps the original destination, because dest is rebuilt for each layout below.
                string pathwithoutextension = dest;
                List<string> paths = new List<string>();
                foreach (var layout in model.Layouts)
                {
                    // Only with more than one layout does each file get its own name: the
                    // destination stem, a space, the layout name, then the extension, in the same
                    // directory. A layout with an empty name uses its 1-based position instead.
                    // For example, out/plan.png with a layout "Model" becomes out/plan Model.png.
                    // Invalid characters in the new file name become "_".
                    if (model.Layouts.Count > 1)
                    {
                        index++;
                        string name = layout.Name;
                        if (name == "")
                            name = index.ToString();
                        dest = Path.GetFileNameWithoutExtension(pathwithoutextension) + " " + name +
                               Path.GetExtension(pathwithoutextension);
                        dest = Path.Combine(Path.GetDirectoryName(pathwithoutextension) ?? "",
                               RemoveInvalidFilePathCharacters(dest, "_"));
                    }
                    // The path is recorded before the image is written.
                    paths.Add(dest);
                    // The layout is made active first because the layout-based export below reads
                    // model.ActiveLayout.
                    model.ActiveLayout = layout;

                    BoundsCalculator boundsCalculator = new BoundsCalculator();
                    boundsCalculator.GetBounds(model, layout);
                    Bounds3D bounds = boundsCalculator.Bounds;
                    bool useWorldSpace = false;
                    // Unusable layout bounds switch to a world-space render of the whole model.
                    // After that image the loop stops.
                    if (double.IsNaN(bounds.Center.X) || double.IsInfinity(bounds.Center.X))
                    {
                        useWorldSpace = true;
                    }

                    // The requested bitmap size, 8000 x 8000 unless width or height was given.
                    Size sz = new Size(options.Width, options.Height);
                    Image img;
                    if (useWorldSpace)
                    {
                        img = ImageExporter.CreateAutoSizedBitmap(model, Matrix4D.Identity,
                            GraphicsConfig.AcadLikeWithWhiteBackground, sz);
                    }
                    else
                    {
                        img = ImageExporter.CreateAutoSizedBitmap(model, model.ActiveLayout, null, Matrix4D.Identity,
                            GraphicsConfig.AcadLikeWithWhiteBackground, sz);
                    }

                    // The using block disposes the rendered bitmap once it has been encoded.
                    using (Image image = img)
                    {
                        switch (options.format)
                        {
                            case ConvertFormat.bmp:
                                using (Stream destStream = File.Create(dest))
                                    ImageExporter.EncodeImageToBmp(image, destStream);
                                break;
                            case ConvertFormat.gif:
                                using (Stream destStream = File.Create(dest))
                                    ImageExporter.EncodeImageToGif(image, destStream);
                                break;
                            case ConvertFormat.tif:
                                using (Stream destStream = File.Create(dest))
                                    ImageExporter.EncodeImageToTiff(image, destStream);
                                break;
                            case ConvertFormat.png:
                                using (Stream destStream = File.Create(dest))
                                    ImageExporter.EncodeImageToPng(image, destStream);
                                break;
                            case ConvertFormat.jpg:
                                using (Stream destStream = File.Create(dest))
                                {
                                    EncoderParameters jpegEncoderParameters = new EncoderParameters(1);
                                    // JPEG is the only format given an encoder quality; it is 80
                                    // unless overridden.
                                    jpegEncoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, options.Quality);
                                    ImageExporter.EncodeImage(image, destStream, MediaTypeNames.Image.Jpeg, jpegEncoderParameters);
                                }
                                break;
                            default:
                                // Reached only for a format value that no earlier branch handles.
                                // It exits with code 2, after the file name has already been added
                                // to paths.
                                Console.WriteLine($"Unknown format {options.format}.");
                                Environment.Exit(2);
                                break;
                        }
                        if (useWorldSpace)
                            break;
                    }
                }
                // Writes the output paths one per line to the destination with a .txt extension,
                // so out/plan.png produces out/plan.txt.
                File.WriteAllLines(Path.ChangeExtension(pathwithoutextension, ".txt"), paths);
            }
        }
    }
}
