/*
 * Contract shared by drawable wireframe commands, with a flag that lets callers skip clip testing.
 */
namespace QUAVIRA.Cad.Drawing.Wireframe {
    public interface IDrawCommand {
        void Draw(DrawContext.Wireframe drawContext, IDrawer drawer, bool skipClipTest);
    }
}
