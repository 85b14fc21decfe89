/*
 * Turns a SharePoint DWG or DXF item into a JPEG preview. CreateThumbnail writes the item's bytes
 * to a file in the temp directory, then hands that path to CADToJPEG. CADToJPEG loads the drawing,
 * renders it to a bitmap and saves it as a JPEG next to the copy. Failures are logged and return
 * an empty string. The flag passed by reference asks for a retry only when the item's content
 * could not be read.
 */
using Microsoft.SharePoint;
using LorlevoPreviewField;
using System;
using System.IO;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing.Imaging;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Math;

namespace SoltaZo {

    public class LorlevoPreviewExtension : LorlevoPreviewField.PreviewExtension
    { 
        /// <summary>
        /// Extensions without the leading dot, for the drawing formats this class renders.
        /// </summary>
        override public string[] SupportedFormats()
        {
            string[] lArr =  { "dwg", "dxf" };
            return lArr;
        }

        protected override string GetLicenseName() {
           return "CAD";
       }

       /// <summary>
       /// Returns the output path, or an empty string if the drawing cannot be read; errors during
       /// rendering or writing reach the caller.
       /// </summary>
       public string CADToJPEG(string sInputCAD, string sOutputJpg)
        {
            string sinternalname = System.IO.Path.GetFileNameWithoutExtension(sInputCAD);
            DxfModel lModel=null;
            try
            {
                string lext = System.IO.Path.GetExtension(sInputCAD);
                // The comparison ignores case, so ".DWG" also uses the DWG reader; any other
                // extension, or none, goes to the DXF reader.
                if (string.Compare(lext, ".dwg",true) == 0)
                {
                    lModel = DwgReader.Read(sInputCAD);
                }
                else
                {
                    lModel = DxfReader.Read(sInputCAD);

                }

            }
            catch(Exception ex) 
            {
                LorlevoPreviewField.globfunc.WriteToLog(iLogLevel,"CreateThumbnailFromCAD failed. File: " + System.IO.Path.GetFileName(sInputCAD) + "; Error: " + ex.Message, true);
                return "";
            }
            var graphics3D = new GDIGraphics3D(GraphicsConfig.BlackBackgroundCorrectForBackColor);
            var size = new Size(1200, 1200);
            // Renders with no transform onto a black background, sized automatically within 1200
            // by 1200 pixels.
            var image = ImageExporter.CreateAutoSizedBitmap(lModel, graphics3D, Matrix4D.Identity, Color.Black, size);
            using (Stream stream = System.IO.File.Create(sOutputJpg))
            {
                ImageExporter.EncodeImageToJpeg(image, stream);
            }
            LorlevoPreviewField.globfunc.WriteToLog(iLogLevel, "CreateThumbnailFromCAD success. jpg: " + sOutputJpg, false);
                
            return sOutputJpg;
        }

        override public string CreateThumbnail(SPListItem itm, int sitePagesCount, string tempDirectory, ref bool bRetryNextRun)
        {
            string lfileName = tempDirectory + "\\" + itm.Name;

            try
            {
                // For "C:\tmp\plan.dwg" the preview path is "C:\tmp\plan_tmp_.jpg"; a name with no
                // dot gives -1, Substring throws, and the outer catch returns "".
                int lextlen = lfileName.LastIndexOf(".");
                string lpreviewfile = lfileName.Substring(0, lextlen) + "_tmp_.jpg";
                byte[] lbin;
                FileStream lout;

                try
                {
                    lbin = itm.File.OpenBinary();

                    lout = System.IO.File.Create(lfileName);
                    lout.Write(lbin, 0, lbin.Length);
                    lout.Flush();
                    lout.Close();
                }
                catch(Exception ex) 
                {
                    LorlevoPreviewField.globfunc.WriteToLog(iLogLevel, "CreateThumbnailFromCAD Cannot read item. Will try at the next run: " + ex.Message, false);
                    bRetryNextRun = true;
                    return "";
                }

                // Cleared before conversion, so a drawing that fails to render does not ask for a
                // retry.
                bRetryNextRun = false;
                return CADToJPEG(lfileName, lpreviewfile);


            }
            catch (Exception ex) 
            {
                LorlevoPreviewField.globfunc.WriteToLog(iLogLevel, "ERROR: CreateThumbnailFromCAD failed: " + ex.Message, true);
                return "";
            }
            finally
            {
                try
                {
                    // Runs on every path, including early returns, and removes only the downloaded
                    // copy, not the JPEG; a failed delete is ignored.
                    System.IO.File.Delete(lfileName);
                }
                catch
                {
                }
            }


            
        }



    }
}
