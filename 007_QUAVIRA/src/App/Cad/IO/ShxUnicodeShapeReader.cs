/*
 * Reads a Unicode SHX font sequentially into shxFile. A header record comes first, and its name
 * and the first five bytes after it set the font's name, sizes, modes, encoding and embedding
 * values. Then each shape record is turned into an ShxShape, with no offset table involved.
 */
namespace QUAVIRA.Cad.IO;

using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

internal class ShxUnicodeShapeReader : ShxFontReaderBase
{
    internal ShxUnicodeShapeReader(BinaryReader reader, Encoding encoding, ShxFile shxFile) : base(reader, encoding, null, shxFile)
    {
    }

    internal override void LoadShapes()
    {
        ushort num = reader.ReadUInt16();
        reader.ReadUInt16();
        ushort length = reader.ReadUInt16();
        long position = reader.BaseStream.Position;
        string name = ReadString();
        long position2 = reader.BaseStream.Position;
        shxFile.Name = name;
        // These are the header bytes left after the name; a negative value means the name ran past
        // the declared record length.
        long headerLength = length - (position2 - position);
        if (headerLength < 0)
        {
            throw new InvalidDataException();
        }

        byte[] array = reader.ReadBytes((int)headerLength);
        if (array.Length < 5)
        {
            throw new InvalidDataException();
        }

        byte fontAbove = array[0];
        shxFile.FontAbove = fontAbove;
        byte fontBelow = array[1];
        shxFile.FontBelow = fontBelow;
        byte modes = array[2];
        shxFile.Modes = (ShapeMode)modes;
        byte fontEncoding = array[3];
        shxFile.FontEncoding = fontEncoding;
        byte embeddingType = array[4];
        shxFile.EmbeddingType = embeddingType;
        // The count includes the header record, so starting at 1 reads num - 1 shapes; for
        // example, num 3 reads two.
        for (int i = 1; i < num; i++)
        {
            ushort code = reader.ReadUInt16();
            ushort length2 = reader.ReadUInt16();
            position = reader.BaseStream.Position;
            string description = ReadString();
            position2 = reader.BaseStream.Position;
            long num2 = position2 - position;
            int num3 = length2 - (int)num2;
            if (num3 < 0)
            {
                throw new InvalidDataException();
            }

            byte[] commands = reader.ReadBytes(num3);
            // The 16-bit code is used directly as the UTF-16 character, without going through the
            // encoding.
            ShxShape entity = new ShxShape(shxFile, code, Convert.ToChar(code), description, commands);
            shxFile.AddEntity(entity);
        }
    }
}
