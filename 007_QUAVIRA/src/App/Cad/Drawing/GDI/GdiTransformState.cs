using System.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using System.Drawing.Drawing2D;
namespace QUAVIRA.Cad.Drawing.GDI
{
    /// <summary>
    /// A draw context for drawing with a GDI+ Graphics object.
    /// </summary>
    /// <threadsafety>
    /// This class is not thread safe. You should create a new GdiTransformState instance for each
    /// thread you want to draw with.
    /// </threadsafety>
    internal class GdiTransformState : GdiBaseState
    {
        private ITransformer4D transformer;


        /// <summary>
        /// Constructs a GdiTransformState instance with a GDI+ Graphics object and a
        /// transformer.
        /// </summary>
        /// <param name="g">The Graphics object to draw on.</param>
        /// <param name="smoothMode">The smoothing mode to apply while drawing, or null to leave it unchanged.</param>
        /// <param name="clip">The clipper to use.</param>
        /// <param name="xform">The transformer that transforms points and lines into GDI+
        /// world space.</param>
        public GdiTransformState(Graphics g, SmoothingMode? smoothMode, QUAVIRA.Math.Geometry.BlinnClipper4D clip, ITransformer4D xform)
        {
            // The smoothing mode read here is what RestoreSmoothingMode writes back, so it must be
            // taken before ApplySmoothingOverride runs.
            this.graphics = g;
            this.originalSmoothingMode = g.SmoothingMode;
            this.smoothingOverride = smoothMode;
            this.clipper = clip;
            this.transformer = xform;
        }

        /// <summary>
        /// Maps points and lines into GDI+ world space; it is kept only for callers, and this class
        /// never applies it itself.
        /// </summary>
        public ITransformer4D Transformer
        {
            get { return this.transformer; }
        }
    }
}
