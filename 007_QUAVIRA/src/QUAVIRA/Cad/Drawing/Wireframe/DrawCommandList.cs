/*
 * Draws a group of wireframe commands together, clip-testing the group's bounds once so that an
 * Outside result drops every member.
 */
namespace QUAVIRA.Cad.Drawing.Wireframe {
    using QUAVIRA.Math;
    using QUAVIRA.Math.Geometry;
    using System.Collections.Generic;

    public class DrawCommandList: IDrawCommand {
        public void Draw(DrawContext.Wireframe drawContext, IDrawer drawer, bool skipClipTest) {
            // Defaults to Inside so that a skipped test or a missing viewport draws every member.
            InsideTestResult result = InsideTestResult.Inside;
            if (!skipClipTest && drawer.Viewport != null) {
                result = drawer.Viewport.ClipTest(bounds);
            }

            if (result == InsideTestResult.Outside) {
                return;
            }

            foreach (IDrawCommand drawCommand in drawCommands) {
                // Children skip their own test only when the group is wholly Inside; a partial
                // overlap makes each child test itself.
                drawCommand.Draw(drawContext, drawer, result == InsideTestResult.Inside);
            }
        }

        private IBounds3D bounds;
        private List<IDrawCommand> drawCommands = new List<IDrawCommand>();
    }
}
