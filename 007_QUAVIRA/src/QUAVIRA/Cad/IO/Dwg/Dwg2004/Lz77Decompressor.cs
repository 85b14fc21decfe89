/*
 * Decodes the LZ77 byte stream of DWG 2004 section pages, in which each opcode byte carries a
 * match length and, in its low bits or in a following byte, how many literal bytes come after the
 * match. Decompress and the public DecompressCore overload go through the private DecompressCore,
 * which writes at the output's current position and bounds every match and literal run.
 * DecompressInto is a separate decoder that tracks its own write position, starting from the
 * position it is given. Both copy a match by seeking back into the output and reading it again, so
 * the output must be readable and seekable. Both stop at opcode 0x11 and then consume the two
 * bytes that follow it.
 */
using QUAVIRA.Cad.IO;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// LZ77 decompressor for DWG 2004 section pages.
   /// </summary>
   internal class Lz77Decompressor
   {
      /// <summary>
      /// Build a copy of the original uncompressed data.
      /// </summary>
      /// <param name="compressedStream">The compressed input.</param>
      /// <param name="uncompressedSize">The size of the uncompressed data.</param>
      /// <returns>A stream with the uncompressed data, positioned at its start.</returns>
      public static Stream Decompress(Stream compressedStream, long uncompressedSize)
      {
         MemoryStream outputStream = new MemoryStream();
         DecompressCore(compressedStream, outputStream, uncompressedSize);
         // Cuts off or zero-pads the output to exactly the declared size, so the returned stream's
         // length does not depend on how far decoding got.
         outputStream.SetLength(uncompressedSize);
         outputStream.Position = 0;
         return outputStream;
      }

      /// <summary>
      /// Returns the position just past the last byte written. Callers can therefore continue
      /// decoding further pages at that position in the same output.
      /// </summary>
      public static long DecompressInto(Stream input, Stream output, long readListPosition)
      {
         long writeListPosition = readListPosition;
         while (true)
         {
            int numLiteralBytes, matchLength, matchFileOffset;
            int byte0 = ReadRequiredByte(input);
            if (byte0 == 0x11)
            {
               // We have reached the end.
               input.ReadByte();
               input.ReadByte();
               break;
            }
            if (byte0 <= 15)
            {
               matchFileOffset = 0;
               matchLength = 0;
               // Opcode 0 is an extended literal run: 0x12 plus 255 for each zero byte, plus the
               // first nonzero byte. For example, 00 00 07 gives 18 + 255 + 7 = 280 literals.
               if (byte0 == 0)
               {
                  numLiteralBytes = 0x12;
                  int byteN = (byte)input.ReadByte();
                  while (byteN == 0)
                  {
                     numLiteralBytes += 255;
                     byteN = (byte)input.ReadByte();
                  }
                  numLiteralBytes += byteN;
               }
               else
                  numLiteralBytes = byte0 + 3;
            }
            else
            if (byte0 <= 31)
            {
               if ((byte0 & 7) == 0)
               {
                  matchLength = 9;
                  int byteN = (byte)input.ReadByte();
                  while (byteN == 0)
                  {
                     matchLength += 255;
                     byteN = (byte)input.ReadByte();
                  }
                  matchLength += byteN;
               }
               else
                  matchLength = (byte0 & 7) + 2;
               // Bit 3 of the opcode becomes bit 16. Adding 0xFFFC keeps the low two bits, which
               // give the literal count, and after the shift below it becomes +0x4000. For
               // example, 12 05 00 gives 0x10001, which is 1 literal and offset 0x4001.
               matchFileOffset = ((byte0 & 8) << 13) + input.ReadByte() + input.ReadByte() * 256 + 0xffff + 1 - 4;
               numLiteralBytes = matchFileOffset & 3;
            }
            else
            if (byte0 <= 63)
            {
               if (byte0 == 32)
               {
                  matchLength = 33;
                  int byteN = (byte)input.ReadByte();
                  while (byteN == 0)
                  {
                     matchLength += 255;
                     byteN = (byte)input.ReadByte();
                  }
                  matchLength += byteN;
               }
               else
                  matchLength = (byte0 & 31) + 2;
               matchFileOffset = input.ReadByte() + input.ReadByte() * 256;
               numLiteralBytes = matchFileOffset & 3;
            }
            else
            {
               // For example, opcode 0x52 followed by 0x03 gives length 4 and raw value 50, so 2
               // literals follow and the offset is 50 >> 2 + 1 = 13.
               matchLength = (byte0 >> 4) - 1;
               matchFileOffset = (input.ReadByte() << 4) + (byte0 & 15);
               numLiteralBytes = matchFileOffset & 3;
            }
      
            matchFileOffset >>= 2;
            matchFileOffset++;
      
            long matchEnd = writeListPosition - matchFileOffset;
            if (matchLength > 0 && matchEnd < 0)
               throw new InvalidDataException("Match offset precedes the start of the data.");
            // Copies one byte at a time so that an offset shorter than the length repeats bytes
            // written earlier in this same loop. Offset 1 with length 5 repeats the last byte five
            // times.
            for (int i = 0; i < matchLength; i++)
            {
               output.Position = matchEnd++;
               byte value = (byte)output.ReadByte();
               output.Position = writeListPosition++;
               output.WriteByte(value);
            }
            for (int i = 0; i < numLiteralBytes; i++)
            {
               output.WriteByte((byte)input.ReadByte());
               writeListPosition++;
            }
         }
         return writeListPosition;
      }

      public static void DecompressCore(Stream input, Stream output)
      {
         DecompressCore(input, output, long.MaxValue);
      }

      private static void DecompressCore(Stream input, Stream output, long outputLimit)
      {
         int byteN;

         byteN = ReadRequiredByte(input);

         // A first byte above 17 is a plain literal run of byte - 17 bytes with no match before
         // it. For example, 0x14 gives 3 literals.
         if (byteN > 17)
         {
            int length = byteN - 17;
            byteN = CopyLiterals(length, input, output, outputLimit);
         }

         // A byte with a zero high nibble at this point is a literal-length opcode, not a match.
         if ((byteN & 0xF0) == 0)
         {
            int length = ReadLiteralLength(byteN, input) + 3;
            byteN = CopyLiterals(length, input, output, outputLimit);
         }

         while (byteN != 0x11)  // End of stream.
         {
            int matchOffset = 0, matchLength = 0;
            // In this two-byte form the length comes from the high nibble, and the low two bits of
            // byteN give the literal count that is taken after the match.
            if (byteN < 16 || byteN >= 64)
            {
               int byteP = ReadRequiredByte(input);
               matchOffset = (byteN >> 2 & 3 | byteP << 2) + 1;
               matchLength = (byteN >> 4) - 1;
            }
            else
            if (byteN < 32)
            {
               matchLength = ReadMatchLength(byteN, 7, input);
               matchOffset = (byteN & 8) << 11;
               // ReadMatchOffset returns its first byte, so its low two bits, not the opcode's,
               // give the literal count.
               byteN = ReadMatchOffset(ref matchOffset, 0x4000, input);
            }
            else
            if (byteN >= 32)
            {
               matchLength = ReadMatchLength(byteN, 31, input);
               byteN = ReadMatchOffset(ref matchOffset, 1, input);
            }
      
            // Copy previous stuff to match output.
            long bits = output.Position;
            // The offset must point inside the bytes already written, and the copy must not pass
            // the output limit. Otherwise the compressed data is rejected.
            if (matchLength > 0 && (matchOffset <= 0 || matchOffset > bits || matchLength > outputLimit - bits))
               throw new InvalidDataException("Invalid match in compressed data.");
            long matchEnd = matchLength + bits;
            while (bits < matchEnd)
            {
               output.Position = bits - matchOffset;
               byte valueN = (byte)output.ReadByte();
               output.Position = bits;
               output.WriteByte(valueN);
               bits++;
            }
      
            // Write any normal literals. Note that match offsets with
            // numLiteralBytes == 0 have a special meaning depending on the next byte.
            int numLiteralBytes = byteN & 3;
            // When the literal count is zero, the next byte is either a long literal-length opcode
            // (high nibble zero) or the next match opcode. In the second case it stays in byteN
            // for the loop.
            if (numLiteralBytes == 0)
            {
               byteN = ReadRequiredByte(input);
               if ((byteN & 0xF0) == 0)
                  numLiteralBytes = ReadLiteralLength(byteN, input) + 3;
            }
            if (numLiteralBytes > 0)
               byteN = CopyLiterals(numLiteralBytes, input, output, outputLimit);
         }
         
         input.ReadByte();
         input.ReadByte();
      }

      private static byte CopyLiterals(int nlits, Stream input, Stream output, long outputLimit)
      {
         if (nlits < 0 || nlits > outputLimit - output.Position)
            throw new InvalidDataException("Literal run exceeds the decompressed size.");
         for (int i = 0; i < nlits; i++)
         {
            byte byteR = ReadRequiredByte(input);
            output.WriteByte(byteR);
         }
         // Returns the byte after the literals, which is the next opcode for the caller.
         return ReadRequiredByte(input);
      }

      private static byte ReadRequiredByte(Stream input)
      {
         int value = input.ReadByte();
         if (value < 0)
            throw new EndOfStreamException();
         return (byte)value;
      }

      private static int ReadLiteralLength(int byteN, Stream input)
      {
         int bits = byteN & 0xF;
         // A zero nibble starts an extended length: 255 for each zero byte, then 15 plus the final
         // byte. For example, 00 05 gives 20, and the caller's +3 makes 23.
         if (bits == 0)
         {
            byte byteP = ReadRequiredByte(input);
            while (byteP == 0)
            {
               bits += 255;
               byteP = ReadRequiredByte(input);
            }
            bits += 15 + byteP;
         }
         return bits;
      }

      private static int ReadMatchLength(int byteN, int mask, Stream input)
      {
         int bits = byteN & mask;
         if (bits == 0)
         {
            byte byteR = ReadRequiredByte(input);
            while (byteR == 0)
            {
               bits += 255;
               byteR = ReadRequiredByte(input);
            }
            // For example, opcode 0x20 followed by 0x04 gives 4 + 31 + 2 = 37. Opcode 0x23 gives 3
            // + 2 = 5 directly.
            bits += byteR + mask;
         }
         return bits + 2;
      }

      private static int ReadMatchOffset(ref int bits, int value, Stream input)
      {
         int byteP = ReadRequiredByte(input);
         int byteR = ReadRequiredByte(input);
         // The first byte supplies the low six offset bits above its two literal bits, and the
         // second byte supplies bits 6 to 13. For example, 0D 01 with value 1 gives 3 + 64 + 1 =
         // 68 and 1 literal.
         bits = bits | byteP >> 2;
         bits = bits | byteR << 6;
         bits = bits + value;
         return byteP;
      }
   }
}
