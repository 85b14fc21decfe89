/*
 * Reads the shape table of an indexed SHX file into shxFile. LoadShapes reads two counts, a table
 * of code/length pairs, then a table giving code, length and stream offset per shape. It then
 * walks the shape records in stream order, looking each one up by its current position. A code 0
 * record sets the font's header values, and every other record becomes an ShxShape.
 */
namespace QUAVIRA.Cad.IO;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.IO;

internal class ShxIndexedShapeReader : ShxFontReaderBase
{
    private struct ShapeIndexEntry
    {
        public ushort Code;

        public ushort Length;

        public ShapeIndexEntry(ushort code, ushort length)
        {
            Code = code;
            Length = length;
        }
    }

    private class ShapeOffsetEntry
    {
        public readonly ushort Code;

        public readonly ushort Length;

        public readonly uint Offset;

        public ShapeOffsetEntry(ushort code, ushort length, uint offset)
        {
            Code = code;
            Length = length;
            Offset = offset;
        }
    }

    internal ShxIndexedShapeReader(BinaryReader reader, Encoding encoding, ShxFile shxFile) : base(reader, encoding, null, shxFile)
    {
    }

    internal override void LoadShapes()
    {
        // num counts the entries of the offset table, and num2 counts the entries of the index
        // table read before it.
        ushort num = reader.ReadUInt16();
        ushort num2 = reader.ReadUInt16();
        ShapeIndexEntry[] array = new ShapeIndexEntry[num2];
        for (int i = 0; i < num2; i++)
        {
            ushort lowerCode = reader.ReadUInt16();
            ushort upperCode = reader.ReadUInt16();
            array[i] = new ShapeIndexEntry(lowerCode, upperCode);
        }

        // Keyed by offset as a long so it can be matched directly against BaseStream.Position. A
        // zero offset is left out, and a repeated offset keeps the last entry.
        Dictionary<long, ShapeOffsetEntry> dictionary = new Dictionary<long, ShapeOffsetEntry>(num);
        for (int j = 0; j < num; j++)
        {
            ushort num3 = reader.ReadUInt16();
            ushort length = reader.ReadUInt16();
            uint num4 = reader.ReadUInt32();
            if (num4 != 0)
            {
                dictionary[num4] = new ShapeOffsetEntry(num3, length, num4);
            }
        }

        // The loop runs once per distinct nonzero offset, so each record must begin exactly where
        // the previous one ended.
        num = (ushort)dictionary.Count;
        for (int k = 0; k < num; k++)
        {
            long position = reader.BaseStream.Position;
            // A position that is not a listed offset, such as a gap or overlap between records,
            // fails here.
            dictionary.TryGetValue(position, out var definition);
            if (definition == null)
            {
                throw new Exception(StringLookup.GetString(65876));
            }

            if (definition.Code == 0)
            {
                long position2 = reader.BaseStream.Position;
                ReadString();
                long num5 = reader.BaseStream.Position - position2;
                // This is the number of bytes left in the record after the name. For example,
                // length 14 with 9 bytes taken by ReadString leaves 5 and selects the first
                // layout.
                int num6 = definition.Length - (int)num5;
                if (num6 == 5)
                {
                    byte characterHeight = reader.ReadByte();
                    shxFile.CharacterHeight = characterHeight;
                    reader.ReadByte();
                    byte modes = reader.ReadByte();
                    shxFile.Modes = (ShapeMode)modes;
                    byte characterWidth = reader.ReadByte();
                    shxFile.CharacterWidth = characterWidth;
                    reader.ReadByte();
                }
                else
                {
                    byte fontAbove = reader.ReadByte();
                    shxFile.FontAbove = fontAbove;
                    byte fontBelow = reader.ReadByte();
                    shxFile.FontBelow = fontBelow;
                    shxFile.Modes = (ShapeMode)reader.ReadByte();
                    // Three bytes are already read, and the rest of the record is skipped so the
                    // next record starts at its expected offset.
                    num6 -= 3;
                    while (num6-- > 0)
                    {
                        reader.ReadByte();
                    }
                }
            }
            else
            {
                long position3 = reader.BaseStream.Position;
                string description = ReadString();
                long num7 = reader.BaseStream.Position;
                long num8 = num7 - position3;
                // The remaining bytes are the shape commands. For example, length 20 with 8 bytes
                // of name leaves 12.
                int num9 = definition.Length - (int)num8;
                if (num9 < 0)
                {
                    throw new InvalidDataException();
                }

                byte[] commands = reader.ReadBytes(num9);
                ShxShape entity = new ShxShape(shxFile, definition.Code, ShxShape.GetChar(encoding, definition.Code), description, commands);
                shxFile.AddEntity(entity);
            }
        }
    }
}
