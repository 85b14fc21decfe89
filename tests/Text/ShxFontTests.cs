using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Text
{
    public class ShxFontTests
    {
        // An SHX text font ("shapes 1.0") with the font record (code 0: name, above 8, below 2) and
        // two shapes: 'A', two vectors up and down then a pen-up move, and 'B', a half circle.
        private static byte[] Font()
        {
            var shapes = new List<KeyValuePair<ushort, byte[]>>
            {
                new KeyValuePair<ushort, byte[]>(0, Concat(Encoding.ASCII.GetBytes("TEST\0"), new byte[] { 8, 2, 0, 0 })),
                // Pen down, 8 units at 45 degrees (direction 2), 8 units at -45 (direction E), pen
                // up, 2 units along +X, end.
                new KeyValuePair<ushort, byte[]>(65, Concat(Encoding.ASCII.GetBytes("A\0"), new byte[] { 1, 0x82, 0x8E, 2, 0x20, 0 })),
                // An octant arc (code 10) of radius 4 over four octants counterclockwise from
                // octant 0: a half circle from the start, left over the top.
                new KeyValuePair<ushort, byte[]>(66, Concat(Encoding.ASCII.GetBytes("B\0"), new byte[] { 10, 4, 0x04, 0 })),
            };
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("AutoCAD-86 shapes 1.0\r\n\x1a"));
            writer.Write((ushort)0);
            writer.Write((ushort)66);
            writer.Write((ushort)shapes.Count);
            foreach (var shape in shapes)
            {
                writer.Write(shape.Key);
                writer.Write((ushort)shape.Value.Length);
            }
            foreach (var shape in shapes)
                writer.Write(shape.Value);
            return stream.ToArray();
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var result = new byte[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);
            return result;
        }

        private static Bounds2D Draw(ShxFile file, char c, out Point2D advance)
        {
            var bounds = new Bounds2D();
            file.GetShape(c).GetGlyphShape(false, out advance, null).AddToBounds(bounds);
            return bounds;
        }

        [Fact]
        public void ShapesAreReadAndDrawnFromTheirVectorsAndArcs()
        {
            ShxFile file = ShxFile.Read(new MemoryStream(Font()), "test.shx", Encoding.ASCII);
            Assert.Equal("TEST", file.Name);
            Assert.Equal(8, file.Above);
            Assert.Equal(2, file.Below);

            Bounds2D a = Draw(file, 'A', out Point2D advanceA);
            Assert.Equal(new Point2D(18, 0), advanceA);
            Assert.Equal(0, a.Min.X, 9);
            Assert.Equal(16, a.Max.X, 9);
            Assert.Equal(0, a.Min.Y, 9);
            Assert.Equal(8, a.Max.Y, 9);

            Bounds2D b = Draw(file, 'B', out Point2D advanceB);
            Assert.Equal(-8, advanceB.X, 9);
            Assert.Equal(0, advanceB.Y, 9);
            Assert.Equal(-8, b.Min.X, 9);
            Assert.Equal(0, b.Max.X, 9);
            Assert.Equal(4, b.Max.Y, 9);
            Assert.Equal(0, b.Min.Y, 9);
        }

        [Fact]
        public void MTextLineGrowsWithItsCharactersAndStopsAtTabs()
        {
            // The style names the font file; the model reads it as the drawing code does.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".shx");
            File.WriteAllBytes(path, Font());
            try
            {
                var model = new DxfModel();
                var style = new DxfTextStyle("TEST", path);
                model.TextStyles.Add(style);
                Func<string, double> width = text =>
                    new DxfMText(text, Point3D.Zero, 4) { Style = style }.GetBounds(model, BoundsMode.Medium).Max.X;

                // At height 4 (the font is 8 above its baseline) 'A' is 8 wide and advances 9.
                Assert.Equal(8, width("A"), 9);
                Assert.Equal(17, width("AA"), 9);
                Assert.Equal(26, width("AAA"), 9);
                // A tab goes to the next default stop (every 4 text heights), or to the stop that
                // the paragraph sets (\pxt: in text heights).
                Assert.Equal(24, width("A\tA"), 9);
                Assert.Equal(20, width("\\pxt3;A\tA"), 9);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Moves every point by (10, 20, 0), as a drawing's transformer does.
        private class Move : ITransformer4D
        {
            public Matrix4D Matrix => Transformation4D.Translation(10, 20, 0);
            public Vector4D Transform(Vector4D point) => Matrix.Transform(point);
            public Point3D TransformToPoint3D(Vector4D point) => Matrix.TransformToPoint3D(point);
        }

        [Fact]
        public void TransformedTextChunkMovesByTheTransformerOnly()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".shx");
            File.WriteAllBytes(path, Font());
            try
            {
                var model = new DxfModel();
                var style = new DxfTextStyle("TEST", path);
                model.TextStyles.Add(style);
                var text = new DxfText("AB", new Point3D(5, 3, 0), 4) { Style = style };
                TextChunk chunk = text.GetChunks(model, null)[0];
                Point3D before = chunk.Position;
                Matrix4D frame = chunk.Transformation;

                chunk.Transform(new Move());
                Assert.Equal(before.X + 10, chunk.Position.X, 9);
                Assert.Equal(before.Y + 20, chunk.Position.Y, 9);
                Assert.Equal(before.Z, chunk.Position.Z, 9);
                Assert.Equal(frame.M00, chunk.Transformation.M00, 9);
                Assert.Equal(frame.M11, chunk.Transformation.M11, 9);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
