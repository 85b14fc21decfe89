/*
 * Holds one curve for wireframe drawing, with its colour, line weight, line type, closed flag and
 * bounds.
 */
namespace QUAVIRA.Cad.Drawing.Wireframe {
    using QUAVIRA.Drawing;
    using QUAVIRA.Math;
    using QUAVIRA.Math.Geometry;
    using QUAVIRA.Cad.Model.Tables;

    public class DrawCurveCommand: IDrawCommand {
        public void Draw(DrawContext.Wireframe drawContext, IDrawer drawer, bool skipClipTest) {
            // A true flag returns at once, so only a false flag reaches the viewport test.
            if (skipClipTest) {
                return;
            }

            if (drawer.Viewport != null) {
                drawer.Viewport.ClipTest(bounds);
            }
        }

        private Curve4D curve;
        private ArgbColor color;
        private short lineWeight;
        private DxfLineType lineType;
        private bool closed;
        private IBounds3D bounds;
    }
}
