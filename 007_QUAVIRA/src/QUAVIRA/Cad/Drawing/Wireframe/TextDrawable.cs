/*
 * Draws text by handing each character drawable the draw call, with one clip test on the whole
 * text's bounds before any character is drawn; world bounds come from transforming the local
 * bounds' corners.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
    public class TextDrawable : Drawable
    {
        public override void Draw(DrawableDrawContext drawContext, IDrawer drawer, bool skipClipTest)
        {
            // Starts as Inside, so when the caller skips the test or there is no viewport,
            // every character is drawn without its own clip test.
            InsideTestResult clipResult = InsideTestResult.Inside;
            if (! skipClipTest)
            {
                Viewport viewport = drawContext.Viewport;
                if (viewport != null)
                {
                    clipResult = drawContext.Viewport.ClipTest(drawContext.ToClipTransform, Bounds);
                    if (clipResult == InsideTestResult.Outside) 
                        return;
                }
            }
            // A fully inside result spares every character its own test, while a partial overlap
            // makes each character clip itself.
            if (clipResult == InsideTestResult.Inside)
                skipClipTest = true;
            foreach (CharacterDrawable characterDrawable in wad)
                characterDrawable.Draw(drawContext, drawer, skipClipTest);
        }

        public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds)
        {
            IList<Point3D> localBounds = drawContext.GetPoints3DBuffer();
            Bounds.CollectCorners(localBounds);
            int count = localBounds.Count;
            for (int i = 0; i < count; i++)
            {
                // Each local corner is moved to world space and extends the caller's bounds, which
                // are never reset here.
                bounds.Update(drawContext.Transform.Transform(localBounds[i]));
            }
        }

        /// <summary>
        /// Drawn in array order by Draw.
        /// </summary>
        private CharacterDrawable[] wad;
    }
}
