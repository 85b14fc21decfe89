/*
 * Writes DxfPattern objects in the text format PatternReader parses: one '*name,description'
 * header per pattern, then one comma-separated line per pattern line. Each angle is written in
 * degrees, and each offset is rotated by minus its angle back into the line's own frame, so
 * reading the output restores the stored radians and drawing-space offset up to floating-point
 * rounding. All numbers are formatted with the invariant culture.
 */
using System;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO
{
    using Math = System.Math;
    public static class PatternWriter
    {
        public static void WritePatterns(string filename, DxfPattern[] patterns)
        {
            // The extension check ignores case, so "hatch.PAT" is kept as is while "hatch.txt"
            // becomes "hatch.txt.pat".
            if (string.Compare(System.IO.Path.GetExtension(filename), ".pat", StringComparison.InvariantCultureIgnoreCase) != 0)
                filename += ".pat";

            // CreateText replaces any existing file; the writer is disposed when writing ends.
            using (System.IO.StreamWriter writer = System.IO.File.CreateText(filename))
                WritePatterns(writer, patterns);
        }

        public static void WritePatterns(System.IO.TextWriter writer, DxfPattern[] patterns)
        {
            foreach (DxfPattern pattern in patterns)
            {
                // A null description is written as an empty field, "*NAME,", which PatternReader
                // reads back as an empty string rather than null.
                writer.WriteLine("*{0},{1}", pattern.Name, pattern.Description);

                foreach (DxfPattern.Line line in pattern.Lines)
                {
                    System.Text.StringBuilder buf = new System.Text.StringBuilder();
                    double angleInDegrees = line.Angle * 180 / Math.PI;
                    // Rotating by minus the angle undoes the reader's rotation: at 90 degrees an
                    // offset of (-1,0) becomes (0,1).
                    double cos = Math.Cos(-line.Angle);
                    double sin = Math.Sin(-line.Angle);
                    QUAVIRA.Math.Vector2D offset = line.Offset;
                    QUAVIRA.Math.Vector2D normalizedOffset =
                        new QUAVIRA.Math.Vector2D(offset.X * cos - offset.Y * sin, offset.X * sin + offset.Y * cos);
                    buf.Append(angleInDegrees.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    buf.Append(",");
                    buf.Append(line.BasePoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    buf.Append(",");
                    buf.Append(line.BasePoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    buf.Append(",");
                    buf.Append(normalizedOffset.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    buf.Append(",");
                    buf.Append(normalizedOffset.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    // Dash lengths follow the five fixed fields, comma-separated with no trailing
                    // comma; with none, the line ends after the offset Y.
                    if (line.DashLengths.Count > 0)
                    {
                        buf.Append(",");
                        buf.Append(line.DashLengths[0].ToString(System.Globalization.CultureInfo.InvariantCulture));
                        for (int i = 1; i < line.DashLengths.Count; i++)
                        {
                            buf.Append(",");
                            buf.Append(line.DashLengths[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                    writer.WriteLine(buf.ToString());
                }
            }
        }
    }
}
