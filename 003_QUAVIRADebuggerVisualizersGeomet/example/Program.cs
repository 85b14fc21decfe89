using System;
using System.Windows.Forms;
using QUAVIRA.DebuggerVisualizers.Geometry;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace Polygon2DFormExample
{
    /// <summary>
    /// Opens the Polygon2D dialog on a small concave polygon (an L shape). Move the mouse over a
    /// vertex to highlight it.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Polygon2D polygon = new Polygon2D(new[]
            {
                new Point2D(0, 0), new Point2D(40, 0), new Point2D(40, 10),
                new Point2D(10, 10), new Point2D(10, 30), new Point2D(0, 30)
            });
            Application.EnableVisualStyles();
            Application.Run(new Polygon2DForm(polygon));
        }
    }
}
