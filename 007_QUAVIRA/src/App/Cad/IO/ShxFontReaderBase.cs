/*
 * Loads the shape table of an SHX font from a BinaryReader into an ShxFile, turning each record's
 * code into a character through the given encoding and optional remap delegate. LoadShapes reads a
 * table of (code, length) records first, then each record's null-terminated name and data bytes in
 * table order. It calls the virtual ResolveSpecialCodes to pick which codes become the degree,
 * plus-minus and diameter symbols, so subclasses can fix those codes. Those special shapes are
 * added after all other shapes, so a regular shape that already supplies the same character keeps
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA;
using QUAVIRA.Cad;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO
{
    internal class ShxFontReaderBase
    {
        protected internal BinaryReader reader;

        protected readonly Encoding encoding;

        protected readonly CharRemapDelegate charRemap;

        protected internal ShxFile shxFile;

        /// <summary>
        /// Reused by ReadString for every string and emptied after each successful decode, so
        /// string reads must not overlap.
        /// </summary>
        private readonly MemoryStream stringBuffer = new MemoryStream();

        internal ShxFontReaderBase(BinaryReader reader, Encoding encoding, CharRemapDelegate charRemapDelegate, ShxFile shxFile)
        {
            this.reader = reader;
            this.encoding = encoding;
            charRemap = charRemapDelegate;
            this.shxFile = shxFile;
        }

        /// <summary>
        /// Guesses the indices of the different kind of special shapes. It uses a bit of a hack in that some of the default
        /// shx/shp fonts that ship with AutoCAD (at least 2002 and 2006) contain shapes with the wrong shape index.
        /// </summary>
        protected virtual void ResolveSpecialCodes(ShxRecord[] shapes, out int degreesShapeIndex,
            out int plusOrMinusShapeIndex, out int diameterShapeIndex)
        {
            // flag1 to flag7 mark whether codes 129, 127, 128, 248, 256, 257 and 258 occur, and
            // num1 tracks the highest code seen.
            bool flag1 = false;
            bool flag2 = false;
            bool flag3 = false;
            bool flag4 = false;
            bool flag5 = false;
            bool flag6 = false;
            bool flag7 = false;
            int num1 = 0;
            foreach (ShxRecord record in shapes)
            {
                switch (record.Code)
                {
                    case 129:
                        flag1 = true;
                        break;
                    case 127:
                        flag2 = true;
                        break;
                    case 128:
                        flag3 = true;
                        break;
                    case 248:
                        flag4 = true;
                        break;
                    case 256:
                        flag5 = true;
                        break;
                    case 257:
                        flag6 = true;
                        break;
                    case 258:
                        flag7 = true;
                        break;
                }
                if (record.Code > num1)
                {
                    num1 = record.Code;
                }
            }
            // Codes 256 to 258 are taken directly only when the runtime type is exactly this base
            // class, the highest code is 258 and all three of those codes are present.
            if ((GetType() == typeof(ShxFontReaderBase)
                    && num1 == 258)
                && (flag5
                    && flag6)
                && flag7)
            {
                degreesShapeIndex = 256;
                plusOrMinusShapeIndex = 257;
                diameterShapeIndex = 258;
                return;
            }
            // flag8 holds when both 127 and 248 exist, giving 248, 241 and 237. Example: if only
            // 127 and 128 exist, the result is 127 and 128, plus 129 for diameter if that code
            // exists, otherwise 258.
            bool flag8 = flag2 && flag4;
            degreesShapeIndex = flag8 ? 248 : flag2 ? 127 : 256;
            plusOrMinusShapeIndex = flag8 ? 241 : flag3 ? 128 : 257;
            if (!flag8)
            {
                diameterShapeIndex = flag1 ? 129 : 258;
                return;
            }
            diameterShapeIndex = 237;
        }

        internal virtual void LoadShapes()
        {
            // The first two values are discarded and the third is the number of table records.
            reader.ReadUInt16();
            reader.ReadUInt16();
            ushort num1 = reader.ReadUInt16();
            ShxRecord[] array = new ShxRecord[num1];
            for (var index = 0; index < num1; index++)
            {
                ushort num2 = reader.ReadUInt16();
                ushort num3 = reader.ReadUInt16();
                array[index] = new ShxRecord(num2, num3);
            }
            // An empty table leaves the ShxFile unchanged.
            if (num1 <= 0)
            {
                return;
            }
            var num4 = 0;
            // A record with code 0 is font information, not a shape: its string becomes the file
            // name and its bytes set FontAbove, FontBelow and Modes, and the shape loop then
            // starts at index 1.
            if (array[0].Code == 0)
            {
                num4 = 1;
                string value = ReadString();
                shxFile.Name = value;
                // Four bytes are consumed here, but only the first three are stored.
                byte[] numArray = reader.ReadBytes(4);
                byte mode = numArray[0];
                shxFile.FontAbove = mode;
                byte num5 = numArray[1];
                shxFile.FontBelow = num5;
                byte defaultElement = numArray[2];
                shxFile.Modes = (ShapeMode)defaultElement;
            }
            ResolveSpecialCodes(array, out int num6, out int num7, out int num8);
            List<ShxShape> list1 = new List<ShxShape>();
            List<Pair<char, ShxShape>> list2 = new List<Pair<char, ShxShape>>();
            for (int index = num4; index < num1; index++)
            {
                long position = reader.BaseStream.Position;
                string name = ReadString();
                // The name's byte count, including its zero terminator, is subtracted from the
                // record length, and the remainder is read as shape data. Example: DataLength 20
                // with name "AB" (3 bytes) leaves 17 data bytes.
                long num5 = reader.BaseStream.Position - position;
                var count = (int)(array[index].DataLength - num5);
                byte[] data = reader.ReadBytes(count);
                int shapeIndex = array[index].Code;
                char unicode2;
                bool flag = false;
                ShxShape shape;
                // Special codes get fixed symbols and are held back. Other codes above 255 get
                // '\0', and the remaining codes are decoded.
                if (shapeIndex == num6)
                {
                    unicode2 = '°';
                    flag = true;
                }
                else if (shapeIndex == num7)
                {
                    unicode2 = '±';
                    flag = true;
                }
                else if (shapeIndex == num8)
                {
                    unicode2 = 'Ø';
                    flag = true;
                }
                else if (shapeIndex > 255)
                {
                    unicode2 = '\0';
                }
                else
                {
                    // The code's little-endian bytes are decoded with the font encoding, the first
                    // resulting char is taken, and the remap delegate is applied if one is set.
                    byte[] bytes = LittleEndianBitConverter.GetBytes(array[index].Code);
                    unicode2 = encoding.GetChars(bytes)[0];
                    if (charRemap != null)
                    {
                        unicode2 = charRemap(unicode2);
                    }
                }
                shape = new ShxShape(shxFile, (ushort)shapeIndex, unicode2, name, data);
                if (!flag)
                {
                    shxFile.AddEntity(shape);
                }
                else
                {
                    list1.Add(shape);
                    if (shapeIndex == num8)
                    {
                        // The diameter shape is also registered under '∅' once all shapes are in.
                        list2.Add(new Pair<char, ShxShape>('∅', shape));
                    }
                }
            }
            // If a regular shape already supplies the same character, the held-back special shape
            // loses its character and is added with '\0'.
            foreach (var shape in list1)
            {
                if (shxFile.HasCharacter(shape.UnicodeCharIndex))
                {
                    shape.UnicodeCharIndex = '\0';
                }
                shxFile.AddEntity(shape);
            }
            foreach (var pair in list2)
            {
                shxFile.AddCharacter(pair.First, pair.Second);
            }
        }

        /// <summary>
        /// Reads bytes up to a zero byte, which is not stored, and decodes them with the font
        /// encoding. It returns null if the stream ends before the terminator.
        /// </summary>
        protected internal string ReadString()
        {
            try
            {
                var num = reader.ReadByte();
                while (num != 0)
                {
                    stringBuffer.WriteByte(num);
                    num = reader.ReadByte();
                }
            }
            catch (EndOfStreamException)
            {
                return null;
            }
            var str = encoding.GetString(stringBuffer.GetBuffer(), 0, (int)stringBuffer.Length);
            // Clears the buffer so the next call starts empty.
            stringBuffer.SetLength(0L);
            stringBuffer.Position = 0L;
            return str;
        }

        /// <summary>
        /// One table entry: a shape code paired with the byte length of its name plus its data.
        /// </summary>
        protected struct ShxRecord
        {
            public ushort Code;
            public ushort DataLength;

            public ShxRecord(ushort code, ushort dataLength)
            {
                Code = code;
                DataLength = dataLength;
            }
        }
    }
}
