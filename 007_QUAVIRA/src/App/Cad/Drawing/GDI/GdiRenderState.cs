/*
 * Holds the settings for one GDI+ rendering pass: the target Graphics, clipper, transform matrix
 * and config, plus a shared pen and brush. Callers switch between a normal and a scaled
 * line-weight mode, and the switch also turns the optional smoothing override on or off.
 * SetLineWeight then sizes the pen for each weight. This state owns the pen and brush and releases
 * them in Dispose, but it does not dispose the Graphics.
 */
using System;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace QUAVIRA.Cad.Drawing.GDI
{
    /// <summary>
    /// Draw context for rendering with a GDI+ Graphics object.
    /// </summary>
    internal class GdiRenderState : IDisposable
    {
        /// <summary>
        /// Shared pen whose width SetLineWeight changes; round start and end caps give wide lines
        /// rounded ends.
        /// </summary>
        public Pen pen = new Pen(Color.Red)
        {
            MiterLimit = 2.0f,
            StartCap = LineCap.Round,
            EndCap = LineCap.Round
        };

        public SolidBrush brush = new SolidBrush(Color.Red);

        private GraphicsConfig config;
        private Graphics graphics;
        private SmoothingMode? smoothingOverride;
        /// <summary>
        /// Captured from the Graphics at construction so the scaled modes can put it back after the
        /// override was applied.
        /// </summary>
        private SmoothingMode originalSmoothingMode;
        private BlinnClipper4D clipper;
        private Matrix4D matrix;
        private ILineWeightScaler lineWeightScaler;
        private ILineWeightScaler normalLineWeightScaler;
        private ILineWeightScaler scaledLineWeightScaler;
        private float defaultLineWidth;
        private float normalLineWidth;
        private float scaledLineWidth;


        public GdiRenderState(GraphicsConfig gconfig, Graphics g, SmoothingMode? smoothMode, BlinnClipper4D bclip, Matrix4D xform, ILineWeightScaler normalScaler, ILineWeightScaler scaledScaler, float normalWidth, float scaledWidth)
        {
            this.config = gconfig;
            this.graphics = g;
            // Read before any override is applied, so it holds the Graphics' mode as it was handed
            // in.
            this.originalSmoothingMode = g.SmoothingMode;
            this.smoothingOverride = smoothMode;
            this.clipper = bclip;
            this.matrix = xform;
            this.normalLineWeightScaler = normalScaler;
            this.scaledLineWeightScaler = scaledScaler;
            this.normalLineWidth = normalWidth;
            this.scaledLineWidth = scaledWidth;
            // The state starts in scaled mode, so SetLineWeight uses the scaled scaler and width
            // until UseNormalLineWeight is called.
            this.lineWeightScaler = scaledScaler;
            this.defaultLineWidth = scaledWidth;
        }

        public GraphicsConfig Config
        {
            get { return this.config; }
        }

        public Graphics Graphics
        {
            get { return this.graphics; }
        }

        /// <summary>
        /// Reports the captured original mode, not the mode the Graphics currently uses.
        /// </summary>
        public SmoothingMode SmoothingMode
        {
            get { return this.originalSmoothingMode; }
        }

        public BlinnClipper4D Clipper
        {
            get { return this.clipper; }
        }

        public Matrix4D Matrix
        {
            get { return this.matrix; }
        }


        public void UseNormalLineWeight()
        {
            // Only normal mode applies the override; with a null override the Graphics mode is
            // left unchanged.
            if (this.smoothingOverride != null)
                this.graphics.SmoothingMode = this.smoothingOverride.Value;
            this.lineWeightScaler = this.normalLineWeightScaler;
            this.defaultLineWidth = this.normalLineWidth;
        }

        public void UseScaledLineWeight()
        {
            if (this.smoothingOverride != null)
                this.graphics.SmoothingMode = this.originalSmoothingMode;
            this.lineWeightScaler = this.scaledLineWeightScaler;
            this.defaultLineWidth = this.scaledLineWidth;
        }

        /// <summary>
        /// Does the same as UseScaledLineWeight.
        /// </summary>
        public void ApplyScaledLineWeight()
        {
            if (this.smoothingOverride != null)
                this.graphics.SmoothingMode = this.originalSmoothingMode;
            this.lineWeightScaler = this.scaledLineWeightScaler;
            this.defaultLineWidth = this.scaledLineWidth;
        }

        public void SetLineWeight(short lineWeight)
        {
            // Weight 0 falls back to the current mode's default width, so right after construction
            // SetLineWeight(0) sets the pen width to scaledWidth. Any other weight is converted by
            // the current scaler.
            this.pen.Width = lineWeight != 0 ? (float)this.lineWeightScaler.LineWeightToLineWidth(lineWeight) : this.defaultLineWidth;
        }


        ///<summary>Calls to free resources</summary>
        public void Dispose()
        {
            // The fields are set to null, so a second Dispose does nothing, and SetLineWeight can
            // no longer be used after Dispose.
            if (this.pen != null)
            {
                this.pen.Dispose();
                this.pen = null;
            }
            if (this.brush != null)
            {
                this.brush.Dispose();
                this.brush = null;
            }
        }
    }
}
