/*
 * Tests the polygon viewer form without showing it on screen. A subclass exposes mouse moves and
 * paints into a bitmap, so single pixels can be read back. The test checks the window title and
 * that a vertex is drawn blue at its fitted pixel position. It also checks that the vertex turns
 * yellow while the mouse is near it and blue again once the mouse moves away.
 */
using System.Drawing;
using System.Windows.Forms;
using QUAVIRA.DebuggerVisualizers.Geometry;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    // Mono's WinForms is not safe to drive from two threads at once: this test runs alone.
    [CollectionDefinition("Polygon2DForm", DisableParallelization = true)]
    public class Polygon2DFormCollection
    {
    }

    [Collection("Polygon2DForm")]
    public class Polygon2DFormTests
    {
        private class TestForm : Polygon2DForm
        {
            public TestForm(Polygon2D polygon) : base(polygon) { }

            /// <summary>
            /// Calls the protected handler directly, so no real mouse or visible window is needed.
            /// </summary>
            public void MoveMouse(int x, int y)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
            }

            public Bitmap Paint()
            {
                // The bitmap matches the client area and is cleared to white first, so only what
                // OnPaint draws differs from white.
                Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    OnPaint(new PaintEventArgs(g, ClientRectangle));
                }
                return bitmap;
            }
        }

        [Fact]
        public void DialogFitsThePolygonAndHighlightsTheVertexUnderTheMouse()
        {
            Polygon2D polygon = new Polygon2D(new[]
            {
                new Point2D(0, 0), new Point2D(40, 0), new Point2D(40, 10),
                new Point2D(10, 10), new Point2D(10, 30), new Point2D(0, 30)
            });
            using (TestForm form = new TestForm(polygon))
            {
                form.ClientSize = new Size(784, 535);
                Assert.Equal("Polygon2D: 6 points", form.Text);
                // 30 units of height fill 535 - 20 - 25 pixels; the centre (20, 15) maps to the
                // middle of the margins, and y grows upward: (0, 0) lands at (62.8, 515).
                double scale = 490.0 / 30;
                // The middle of the horizontal margins is (20 + 784 - 25) / 2 = 389.5. Subtracting
                // 20 units at about 16.33 pixels each gives 62.83, which rounds to pixel 63.
                int x = (int)System.Math.Round(0.5 * (20 + 784 - 25) - 20 * scale);
                int y = 535 - 20;

                using (Bitmap plain = form.Paint())
                    Assert.Equal(Color.Blue.ToArgb(), plain.GetPixel(x - 2, y).ToArgb());
                // With the mouse about two pixels from (0, 0), that vertex is drawn highlighted.
                form.MoveMouse(x + 2, y - 1);
                using (Bitmap highlighted = form.Paint())
                    Assert.Equal(Color.Yellow.ToArgb(), highlighted.GetPixel(x - 2, y).ToArgb());
                // Ten pixels away on each axis, the highlight is gone again.
                form.MoveMouse(x + 10, y - 10);
                using (Bitmap moved = form.Paint())
                    Assert.Equal(Color.Blue.ToArgb(), moved.GetPixel(x - 2, y).ToArgb());
            }
        }
    }
}
