using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwf
{
   /// <summary>
   /// Reads tokens, strings and binary values from a DWF stream.
   /// </summary>
   internal class DwfBinaryReaderBase: DwfReaderBase
   {
      #region Private fields
      /// <summary>
      /// String builder for building array values.
      /// </summary>
      StringBuilder valueBuilder = new StringBuilder();
      /// <summary>
      /// Text encoding used to get text from a stream.
      /// </summary>
      private Encoding encoding = Encoding.ASCII;
      #endregion

      /// <summary>
      /// Constructs an instance.
      /// </summary>
      /// <param name="reader">The owning DWF reader.</param>
      /// <param name="stream">A stream to read the data from.</param>
      public DwfBinaryReaderBase(DwfReader reader, Stream stream)
         : base(reader, stream)
      { }

      /// <summary>
      /// Gets the next byte from the stream and steps back, so the byte is read again.
      /// </summary>
      /// <returns>The next byte from the stream.</returns>
      /// <exception cref="EndOfStreamException">The end of the stream was reached while reading the byte.</exception>
      public byte PeekByte()
      {
         // If ReadByte throws at the end of the stream, StepBack is not reached; nothing was
         // consumed, so the position is unchanged.
         byte nextByte = ReadByte();
         StepBack();
         return nextByte;
      }

      /// <summary>
      /// Gets the next byte from the stream without skipping white space characters following the value.
      /// </summary>
      /// <returns>The next byte from the stream.</returns>
      public byte ReadByte()
      {
         int readInt = stream.ReadByte();
         if (readInt < 0)
            throw new EndOfStreamException();
         return (byte)readInt;
      }

      /// <summary>
      /// Gets the next N bytes from the stream without skipping white space characters following the value.
      /// </summary>
      /// <returns>The next N bytes from the stream into a new byte array.</returns>
      public byte[] ReadBytes(int numBytes)
      {
         byte[] buffer = new byte[numBytes];
         // A single Read call has to deliver all numBytes; any shorter result throws
         // EndOfStreamException.
         if (stream.Read(buffer, 0, numBytes) < numBytes)
            throw new EndOfStreamException();
         return buffer;
      }

      /// <summary>
      /// Gets an unsigned integer from the stream.
      /// </summary>
      /// <returns>An unsigned integer.</returns>
      public int ReadCount()
      {
         // Counts 1 to 255 take one byte. A zero byte means a 16-bit value follows and the count
         // is 256 plus that value, so zero itself is never returned. Example: 0x05 gives 5; 0x00
         // followed by a 16-bit 10 gives 266.
         int valueInt = 0;
         valueInt = StreamHelpers.ReadRequiredByte(stream);
         if (valueInt == 0)
         {
            valueInt = 256 + StreamHelpers.ReadUInt16(stream);
         }
         return valueInt;
      }

      /// <summary>
      /// Reads 8 bytes and interprets the first four as a float.
      /// </summary>
      /// <returns>The float value.</returns>
      public float ReadFloat()
      {
         // All eight bytes are consumed so the stream ends up past the whole field; only the first
         // four are read, as a little-endian float.
         byte[] doubleValue = new byte[8];
         stream.Read(doubleValue, 0, 8);
         return LittleEndianBitConverter.ToSingle(doubleValue, 0);
      }

      /// <summary>
      /// Read a <b>txt</b>.
      /// </summary>
      /// <returns>A string.</returns>
      public string ReadText()
      {
         int length = ReadCount();
         // Encoding.ASCII turns any byte above 0x7F into '?'.
         return Encoding.ASCII.GetString(StreamHelpers.ReadExactBytes(stream, length));
      }

      /// <summary>
      /// Intermediate scalar type.
      /// </summary>
      /// <returns>A string.</returns>
      public string ReadString()
      {
         // The first byte is only peeked, so ReadToken still sees it on the plain token path.
         SkipWhitespace();
         char firstChar = (char)PeekByte();
         string returnValueStr;
         if (firstChar == '{')
         {
            // Read a <rawtext>
            ReadByte(); // Ignore '{'
            // The count is in characters; Encoding.Unicode is UTF-16, two bytes per character, so
            // a count of 3 reads 6 bytes.
            int charCount = ReadInt32();
            returnValueStr = Encoding.Unicode.GetString(StreamHelpers.ReadExactBytes(stream, charCount << 1));
            if (ReadByte() != '}')
               throw new Exception(Strings.ExpectedEndingCurlyBrace);
         }
         else
         {
            // The opening double quote is consumed here, so ReadToken starts at the first encoded
            // character.
            if (firstChar == '"')
               ReadByte();
            returnValueStr = ReadToken();
            if (firstChar == '"')
            {
               // The text must be a whole number of four-character groups; any other length
               // throws.
               if (returnValueStr.Length % 4 != 0)
                  throw new Exception(Strings.ExpectedEndingCurlyBrace);
               int index = 0;
               // Each group of four characters encodes one character.
               while (index < returnValueStr.Length)
               {
                  // Each code is taken relative to '0' (48). Example: the group "1000" gives the
                  // character U+0001.
                  uint firstValue = (uint)returnValueStr[index++] - 48;
                  uint secondValue = (uint)returnValueStr[index++] - 48;
                  uint thirdValue = (uint)returnValueStr[index++] - 48;
                  uint fourthValue = (uint)returnValueStr[index++] - 48;
                  char appendValue = (char)(((fourthValue << 24) | (thirdValue << 16) | (secondValue << 8) | firstValue));
                  valueBuilder.Append(appendValue);
               }
               returnValueStr = valueBuilder.ToString();
               valueBuilder.Clear();
            }
         }
         return returnValueStr;
      }

      /// <summary>
      /// Read a <b>token</b>.
      /// </summary>
      /// <returns>A string.</returns>
      private string ReadToken()
      {
         // Ends at the matching closing quote, at unquoted white space or ')', or after 65537
         // characters without either. Unquoted '{' or '(' and an unquoted quote after the first
         // character throw.
         char firstChar = (char)ReadByte();
         char quoteCharacter = '\0';
         bool hasEnclosingQuotes = false;
         int nrCharsRead = 0;
         do
         {
            valueBuilder.Append(firstChar);
            switch (firstChar)
            {
               case '"':
               case '\'':
                  if (hasEnclosingQuotes)
                  {
                     if (firstChar == quoteCharacter)
                     {
                        // Remove last character, which is the closing quote.
                        string returnValue = valueBuilder.ToString(0, valueBuilder.Length - 1);
                        valueBuilder.Clear();
                        return returnValue;
                     }
                  }
                  else if (nrCharsRead == 0)
                  {
                     // A quote as the very first character opens quoting. It is removed, and only
                     // the same quote character closes it, so the other kind can appear inside.
                     quoteCharacter = firstChar;
                     hasEnclosingQuotes = true;
                     valueBuilder.Remove(valueBuilder.Length - 1, 1);
                     break;
                  }
                  else if (!hasEnclosingQuotes)
                     throw new Exception(Strings.ErrorReadingDwfToken);
                  break;
               case '\r':
               case ' ':
               case '\t':
               case '\n':
                  if (!hasEnclosingQuotes)
                  {
                     // The terminator was appended before the switch; it is trimmed from the value
                     // and pushed back for the caller.
                     StepBack();
                     string returnValue = valueBuilder.ToString(0, valueBuilder.Length - 1);
                     valueBuilder.Clear();
                     return returnValue;
                  }
                  break;
               case '{':
                  if (!hasEnclosingQuotes)
                     throw new Exception(Strings.ErrorReadingDwfToken);
                  break;
               case '(':
                  if (!hasEnclosingQuotes)
                     throw new Exception(Strings.ErrorReadingDwfToken);
                  break;
               case ')':
                  if (!hasEnclosingQuotes)
                  {
                     // As with white space, ')' is left in the stream so the caller can see the
                     // end of the enclosing list.
                     StepBack();
                     string returnValue = valueBuilder.ToString(0, valueBuilder.Length - 1);
                     valueBuilder.Clear();
                     return returnValue;
                  }
                  break;
               case '\\':
                  // Take the escaped character literally.
                  valueBuilder.Remove(valueBuilder.Length - 1, 1);
                  firstChar = (char)ReadByte();
                  valueBuilder.Append(firstChar);
                  break;
            }
            firstChar = (char)ReadByte();
            nrCharsRead++;
         } while (nrCharsRead <= 65536);
         string returnValue1 = valueBuilder.ToString();
         valueBuilder.Clear();
         return returnValue1;
      }

      protected int ReadInt32()
      {
         byte[] bytes = new byte[4];
         stream.Read(bytes, 0, 4);
         // Little-endian 32-bit integer; it gives the character count of a raw text.
         return LittleEndianBitConverter.ToInt32(bytes, 0);
      }
   }
}
