/*
 * Parses a hatch pattern text file into an array of DxfPattern objects. A line starting with '*'
 * opens a new pattern, and each later non-empty line adds one pattern line to it from
 * comma-separated numbers: angle in degrees, base point X and Y, offset X and Y, then any dash
 * lengths. Blank lines, lines before the first header and lines beginning with a looked-up prefix
 * are skipped. Numbers are parsed with the invariant culture, and any failure is rethrown with the
 * line number.
 */
using System;

namespace QUAVIRA.Cad.IO
{
    using Math = System.Math;
    public static class PatternReader
    {
        public static QUAVIRA.Cad.Model.Entities.DxfPattern[] ReadPatterns(string filename)
        {
            // The stream reader is disposed once parsing ends, including when parsing throws.
            using (System.IO.StreamReader reader = System.IO.File.OpenText(filename))
                return ReadPatterns(reader);
        }

        public static QUAVIRA.Cad.Model.Entities.DxfPattern[] ReadPatterns(System.IO.TextReader reader)
        {
            // Incremented before the end-of-input check, so it holds the 1-based number of the
            // line being parsed when an exception is wrapped.
            int lineNumber = 0;
            System.Collections.Generic.List<QUAVIRA.Cad.Model.Entities.DxfPattern> patterns =
                new System.Collections.Generic.List<QUAVIRA.Cad.Model.Entities.DxfPattern>();
            QUAVIRA.Cad.Model.Entities.DxfPattern pattern = null;
            try
            {
                while (true)
                {
                    string line = reader.ReadLine();
                    lineNumber++;
                    if (line == null)
                        break;
                    // Strips \x1a characters from both ends, so a line holding only that marker
                    // becomes empty and is skipped.
                    line = line.Trim('\x1a');
                    if (string.IsNullOrEmpty(line))
                        continue;
                    if (line.StartsWith(StringLookup.GetString(67705)))
                        continue;
                    if (line.StartsWith("*"))
                    {
                        // Only the first comma splits the header: "*BRICK,Brick, red" gives name
                        // "BRICK" and description "Brick, red"; with no comma the description is
                        // null.
                        int i = line.IndexOf(',');
                        string name;
                        string description;
                        if (i < 0)
                        {
                            name = line.Substring(1);
                            description = null;
                        }
                        else
                        {
                            name = line.Substring(1, i - 1);
                            description = line.Substring(i + 1);
                        }
                        pattern = new QUAVIRA.Cad.Model.Entities.DxfPattern(name);
                        pattern.Description = description;
                        patterns.Add(pattern);
                        continue;
                    }
                    // Data lines before the first header have no pattern to join and are dropped.
                    if (pattern == null)
                        continue;
                    QUAVIRA.Cad.Model.Entities.DxfPattern.Line patternLine = new QUAVIRA.Cad.Model.Entities.DxfPattern.Line();
                    // With fewer than five fields, an index below throws, and the catch reports it
                    // with the line number.
                    string[] values = line.Split(',');
                    // Stored in radians, so 45 in the file becomes about 0.785.
                    patternLine.Angle = Math.PI / 180 * double.Parse(values[0],
                        System.Globalization.CultureInfo.InvariantCulture);
                    patternLine.BasePoint = new QUAVIRA.Math.Point2D(
                        double.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture),
                        double.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture));
                    QUAVIRA.Math.Vector2D parsedOffset = new QUAVIRA.Math.Vector2D(
                        double.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture),
                        double.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture));
                    // Offset is relative to normalized coordinate system of line.
                    double cos = Math.Cos(patternLine.Angle);
                    double sin = Math.Sin(patternLine.Angle);
                    // Rotates the offset by the line angle into drawing coordinates: at 90 degrees
                    // a parsed offset of (0,1) becomes (-1,0); PatternWriter applies the inverse
                    // rotation.
                    patternLine.Offset = new QUAVIRA.Math.Vector2D(
                        parsedOffset.X * cos - parsedOffset.Y * sin,
                        parsedOffset.X * sin + parsedOffset.Y * cos);
                    // Every field after the fifth is a dash length, kept in file order; a line
                    // with exactly five fields gets none.
                    for (int i = 5; i < values.Length; i++)
                    {
                        patternLine.DashLengths.Add(
                            double.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture));
                    }
                    pattern.Lines.Add(patternLine);
                }
            }
            catch (Exception e)
            {
                // Any reading or parsing exception is wrapped so the message carries the line
                // number and the original stays as the inner exception.
                throw new Exception("Error reading pattern on line " + lineNumber + ".", e);
            }
            return patterns.ToArray();
        }
    }
}
