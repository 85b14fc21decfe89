using System;
using System.IO;
using System.Linq;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Acis
{
    // The binary form (SAB) as BinarySatReader reads it: a tag byte before each value, records of
    // level ids, fields and a terminator, at version 7.0 (700). The text form can't be read or
    // written here: its tokens and parse messages come from the hidden StringLookup strings.
    public class SatFileTests
    {
        private static readonly Point3D[] Square =
        {
            new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 1, 0), new Point3D(0, 1, 0)
        };

        // A body with one square face on the plane z = 0: body 0, lump 1, shell 2, face 3, loop 4,
        // plane 5, coedges 6-9, edges 10-13, vertices 14-17, points 18-21, straight curves 22-25.
        // Edge 13 runs from point 0 to point 3, so its coedge 9 is reversed.
        private static byte[] SquareFace()
        {
            Sab sab = Sab.Start(1);
            Entity(sab, "body").Ptr(-1).Ptr(1).Ptr(-1).Ptr(-1).Term();
            Entity(sab, "lump").Ptr(-1).Ptr(-1).Ptr(2).Ptr(0).Term();
            Entity(sab, "shell").Ptr(-1).Ptr(-1).Ptr(-1).Ptr(3).Ptr(-1).Ptr(1).Term();
            Entity(sab, "face").Ptr(-1).Ptr(-1).Ptr(4).Ptr(2).Ptr(-1).Ptr(5).Flag(false).Flag(false).Term();
            Entity(sab, "loop").Ptr(-1).Ptr(-1).Ptr(6).Ptr(3).Term();
            Entity(sab, "plane-surface").Ptr(-1).Pos(0, 0, 0).Vec(0, 0, 1).Vec(1, 0, 0).Flag(false)
                .Flag(false).Flag(false).Flag(false).Flag(false).Term();
            for (int i = 0; i < 4; i++)
                Entity(sab, "coedge").Ptr(-1).Ptr(6 + (i + 1) % 4).Ptr(6 + (i + 3) % 4).Ptr(-1).Ptr(10 + i)
                    .Flag(i == 3).Ptr(4).Ptr(-1).Term();
            for (int i = 0; i < 4; i++)
                Entity(sab, "edge").Ptr(-1).Ptr(i == 3 ? 14 : 14 + i).Dbl(0).Ptr(i == 3 ? 17 : 15 + i).Dbl(1)
                    .Ptr(6 + i).Ptr(22 + i).Flag(false).Str("unknown").Term();
            for (int i = 0; i < 4; i++)
                Entity(sab, "vertex").Ptr(-1).Ptr(10 + i).Ptr(18 + i).Term();
            foreach (Point3D p in Square)
                Entity(sab, "point").Ptr(-1).Pos(p.X, p.Y, p.Z).Term();
            for (int i = 0; i < 4; i++)
            {
                Point3D start = Square[i == 3 ? 0 : i];
                Vector3D direction = Square[i == 3 ? 3 : i + 1] - start;
                Entity(sab, "straight-curve").Ptr(-1).Pos(start.X, start.Y, start.Z)
                    .Vec(direction.X, direction.Y, direction.Z).Flag(false).Flag(false).Term();
            }
            return sab.End();
        }

        // A body with one double-sided face on a whole cone, of types whose tags are plain text.
        private static byte[] ConeFace()
        {
            Sab sab = Sab.Start(1);
            Entity(sab, "body").Ptr(-1).Ptr(1).Ptr(-1).Ptr(-1).Term();
            Entity(sab, "lump").Ptr(-1).Ptr(-1).Ptr(2).Ptr(0).Term();
            Entity(sab, "shell").Ptr(-1).Ptr(-1).Ptr(-1).Ptr(3).Ptr(-1).Ptr(1).Term();
            Entity(sab, "face").Ptr(-1).Ptr(-1).Ptr(-1).Ptr(2).Ptr(-1).Ptr(4).Flag(false).Flag(true).Flag(true).Term();
            Entity(sab, "cone-surface").Ptr(-1).Pos(0, 0, 0).Vec(0, 0, 1).Vec(2, 0, 0).Dbl(1).Dbl(0).Dbl(1)
                .Flag(false).Flag(true).Dbl(0).Flag(true).Dbl(2 * System.Math.PI).Flag(false).Flag(false).Term();
            return sab.End();
        }

        // Every record starts with its type, its attribute (none) and, from 7.0, the value -1.
        private static Sab Entity(Sab sab, string type)
        {
            return sab.Id(type).Ptr(-1).Long(-1);
        }

        private static SatFile Load(byte[] data)
        {
            SatFile file = new SatFile();
            file.Load(new MemoryStream(data));
            return file;
        }

        [Fact]
        public void SabBodyWithOneFaceIsReadWithItsLinks()
        {
            SatFile file = Load(SquareFace());

            Assert.True(file.IsBinary);
            Assert.Equal(700, file.Version);
            Assert.Equal("test", file.Header.Product);
            Assert.Equal(26, file.Entities.Count);
            Assert.Equal("body", ((UnknownSatEntity)file.Entities[0]).EntityType);
            Assert.IsType<SatFace>(file.Entities[3]);
            Assert.IsType<SatPlanePrimitive>(((SatPlane)file.Entities[5]).SurfacePrimitive);
            // The loop's coedges form a ring through Next, resolved whether the coedge they name
            // comes before or after them.
            var coedges = SatEntity.GetEntityList((SatCoedge)file.Entities[6]);
            Assert.Equal(4, coedges.Count);
            Assert.Equal(Square, coedges.Select(c => c.StartLocation));
            Assert.Equal(new[] { Square[1], Square[2], Square[3], Square[0] }, coedges.Select(c => c.EndLocation));
            Assert.Same(file.Entities[13], ((SatVertex)file.Entities[17]).Edge);
            Assert.Equal(new Vector3D(0, 1, 0), ((SatStraight)file.Entities[25]).StraightPrimitive.Direction);
        }

        [Fact]
        public void SabBodyWithOneFaceIsWrittenBackAsRead()
        {
            byte[] data = ConeFace();
            SatFile file = Load(data);
            Assert.IsType<SatCone>(file.Entities[4]);

            MemoryStream written = new MemoryStream();
            file.Save(written);
            Assert.Equal(data, written.ToArray());
        }

        [Fact]
        public void TruncatedSabEndsInFormatException()
        {
            byte[] data = ConeFace();
            Assert.Throws<SatFormatException>(() => Load(data.Take(data.Length - 30).ToArray()));
        }

        // Writes SAB values with the tags of BinarySatReader.DataType.
        private class Sab
        {
            private readonly MemoryStream stream = new MemoryStream();

            public static Sab Start(int bodies)
            {
                Sab sab = new Sab();
                sab.Bytes(System.Text.Encoding.ASCII.GetBytes("ACIS BinaryFile"));
                sab.Int(700).Int(0).Int(bodies).Int(0);
                return sab.Str("test").Str("ACIS 7.0").Str("Mon Jan 01 00:00:00 2024").Dbl(-1).Dbl(1e-6).Dbl(1e-10);
            }

            public Sab Id(string type)
            {
                string[] parts = type.Split('-');
                for (int i = 0; i < parts.Length; i++)
                    Tag(i < parts.Length - 1 ? 0x0E : 0x0D).Chars(parts[i]);
                return this;
            }

            public Sab Ptr(int index) { return Tag(0x0C).Int(index); }
            public Sab Long(int value) { return Tag(0x04).Int(value); }
            public Sab Dbl(double value) { return Tag(0x06).Bytes(BitConverter.GetBytes(value)); }
            public Sab Pos(double x, double y, double z) { return Tag(0x13).Xyz(x, y, z); }
            public Sab Vec(double x, double y, double z) { return Tag(0x14).Xyz(x, y, z); }
            public Sab Flag(bool value) { return Tag(value ? 0x0A : 0x0B); }
            public Sab Str(string text) { return Tag(0x07).Chars(text); }
            public Sab Term() { return Tag(0x11); }

            public byte[] End()
            {
                Id("End-of-ACIS-data");
                return stream.ToArray();
            }

            private Sab Chars(string text)
            {
                stream.WriteByte((byte)text.Length);
                return Bytes(System.Text.Encoding.ASCII.GetBytes(text));
            }

            private Sab Xyz(double x, double y, double z)
            {
                return Bytes(BitConverter.GetBytes(x)).Bytes(BitConverter.GetBytes(y)).Bytes(BitConverter.GetBytes(z));
            }

            private Sab Int(int value) { return Bytes(BitConverter.GetBytes(value)); }
            private Sab Tag(int tag) { stream.WriteByte((byte)tag); return this; }
            private Sab Bytes(byte[] bytes) { stream.Write(bytes, 0, bytes.Length); return this; }
        }
    }
}
