using System.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using System.Drawing.Drawing2D;
namespace QUAVIRA.Cad.Drawing.GDI
{
    /// <summary>
    /// Base state for drawing on a GDI+ Graphics object.
    /// </summary>
    internal class GdiBaseState
    {
        protected Graphics graphics;
        protected SmoothingMode? smoothingOverride;
        protected SmoothingMode originalSmoothingMode;
        protected BlinnClipper4D clipper;


        /// <summary>
        /// Returns the draw target I'm drawing upon.
        /// </summary>
        public Graphics Graphics
        {
            get
            {
                return this.graphics;
            }
        }

        /// <summary>
        /// Returns my restore smoothing mode.
        /// </summary>
        public SmoothingMode SmoothingMode
        {
            get
            {
                return this.originalSmoothingMode;
            }
        }

        /// <summary>
        /// Returns my clipper.
        /// </summary>
        public BlinnClipper4D Clipper
        {
            get
            {
                return this.clipper;
            }
        }

        /// <summary>
        /// Does nothing when no override was given, so the Graphics keeps whatever mode it already
        /// had.
        /// </summary>
        public void ApplySmoothingOverride()
        {
            if (this.smoothingOverride != null)
                this.graphics.SmoothingMode = this.smoothingOverride.Value;
        }

        /// <summary>
        /// Writes back the mode captured at construction, not the mode in force before
        /// ApplySmoothingOverride, so changes made to the Graphics in between are lost.
        /// </summary>
        public void RestoreSmoothingMode()
        {
            if (this.smoothingOverride != null)
                this.graphics.SmoothingMode = this.originalSmoothingMode;
        }
    }
}
