using System;
using System.IO;

namespace QUAVIRA.Pdf.Font.TrueType
{
    /// <summary>
    /// For testing reading codepage (encoding) tables from a True Type font file.
    /// </summary>
    public static class FontTest
    {
        /// <summary>
        /// Test that can read the encodings tables from a True Type Font file.
        /// </summary>
        public static void TestRead()
        {
            byte[] bytes;
            using (Stream s = File.OpenRead(@"c:\windows\fonts\timesi.ttf"))
            {
                bytes = new byte[s.Length];
                s.Read(bytes, 0, bytes.Length);
            }
            // The font is parsed from an in-memory copy, so the font file is already closed before
            // parsing starts.
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                FontFile fontFile = new FontFile(ms);
                CmapSubtable subtable = fontFile.GetCmapSubtable(false);
                // An existing output file is overwritten.
                using (StreamWriter lines = File.CreateText("f:\\gidcodes.txt"))
                {
                    // Only character codes 0 to 255 are probed; each console and file line reads
                    // "code-glyph", for example "65-36" when code 65 maps to glyph 36.
                    for (int i = 0; i < 256; i++)
                    {
                        char c = (char)i;
                        int gid = subtable.GetGlyphIndex(c);
                        Console.WriteLine(string.Format("{0}-{1}", i, gid));
                        lines.WriteLine(string.Format("{0}-{1}", i, gid));
                    }
                }
            }
            Console.WriteLine("Ready!");
            // Waits for Enter so the console output stays visible.
            Console.ReadLine();
        }

    }
}
