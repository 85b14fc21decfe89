using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Web;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace WebApplication
{
    /// <summary>
    /// HTTP handler. Takes width and height request params to generate and output image.
    /// </summary>
    public class GenerateImage : IHttpHandler
    {
        /// <summary>
        /// Processes the request, and sends image back.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // Parse width and height using the invariant culture.
            double width = 0;
            string widthParam = context.Request.Params["width"];
            if (!String.IsNullOrEmpty(widthParam))
                width = Convert.ToDouble(widthParam, System.Globalization.CultureInfo.InvariantCulture);
            double height = 0;
            string heightParam = context.Request.Params["height"];
            if (!String.IsNullOrEmpty(heightParam))
                height = Convert.ToDouble(heightParam, System.Globalization.CultureInfo.InvariantCulture);

            // Create the model and get the img.
            DxfModel model = CreateDrawing(width, height);
            // The drawing is fitted into a fixed 500×400 bitmap, so the units of the request
            // values never set the pixel size.
            using (Bitmap img = ImageExporter.CreateAutoSizedBitmap(model, Matrix4D.Identity, GraphicsConfig.WhiteBackgroundCorrectForBackColor, SmoothingMode.HighQuality, new Size(500, 400)))
            {
                // Return the image to the client.
                context.Response.ContentType = "image/jpeg";
                img.Save(context.Response.OutputStream, ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// Indicates whether the handler is reusable. Always returning true in this case.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                // The handler keeps no instance state, so one instance can serve many requests.
                return true;
            }
        }

        /// <summary>
        /// Creates a drawing consisting of a rectangle with width and height, and two dimensions displaying 
        /// the height and width.
        /// </summary>
        private static DxfModel CreateDrawing(double width, double height)
        {
            // Create a model and add a rectangle (LwPolyline).
            DxfModel model = new DxfModel();
            Point2D[] points = new Point2D[4]
            {
                new Point2D(0, 0),
                new Point2D(width, 0),
                new Point2D(width, height),
                new Point2D(0, height)
            };
            DxfLwPolyline lwPolyline = new DxfLwPolyline(points);
            lwPolyline.Color = EntityColors.Green;
            // Closing the polyline adds the fourth side back to the origin, so only four points
            // are needed.
            lwPolyline.Closed = true;
            model.Entities.Add(lwPolyline);

            // Define the dimension style.
            double dimensionStyleScale = Math.Max(width, height) / 10;
            model.DefaultDimensionStyle.TextHeight = dimensionStyleScale;
            model.DefaultDimensionStyle.DecimalPlaces = 1;
            model.DefaultDimensionStyle.ArrowSize = dimensionStyleScale;
            model.DefaultDimensionStyle.ExtensionLineColor = QUAVIRA.Cad.Model.Colors.Gray;

            // Add a dimension along the right side of the rectangle.
            DxfDimension.Aligned widthDimension = new DxfDimension.Aligned(model.DefaultDimensionStyle);
            // Five scale units to the right of the right edge, at mid-height. With width 100 and
            // height 40 the scale is 10, so the line sits at (150, 20). This dimension measures
            // the right side, which is the height, despite its name.
            widthDimension.DimensionLineLocation = new Point3D(width + 5 * dimensionStyleScale, height / 2, 0);
            widthDimension.ExtensionLine1StartPoint = new Point3D(width, 0, 0);
            widthDimension.ExtensionLine2StartPoint = new Point3D(width, height, 0);
            model.Entities.Add(widthDimension);

            // Add a dimension along the top side of the rectangle.
            DxfDimension.Aligned heightDimension = new DxfDimension.Aligned(model.DefaultDimensionStyle);
            // Two scale units above the top edge. This dimension measures the top side, which is
            // the width, despite its name.
            heightDimension.DimensionLineLocation = new Point3D(width / 2, height + 2 * dimensionStyleScale, 0);
            heightDimension.ExtensionLine1StartPoint = new Point3D(0, height, 0);
            heightDimension.ExtensionLine2StartPoint = new Point3D(width, height, 0);
            model.Entities.Add(heightDimension);
            
            return model;
        }
    }
}
