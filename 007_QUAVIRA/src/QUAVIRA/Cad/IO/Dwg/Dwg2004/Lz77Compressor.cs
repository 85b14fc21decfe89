using System;
using QUAVIRA.Cad.IO;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// LZ77 compressor for DWG 2004 section pages.
   /// </summary>
   internal class Lz77Compressor
   {
      private byte[] input;
      private Stream output;
      private unsafe byte* startPtr;
      private unsafe byte* currentPtr;
      private unsafe byte* literalStartPtr;
      private unsafe byte* endPtr;

      /// <summary>
      /// LZ77 compress input in the memory block to the output stream.
      /// </summary>
      public void Compress(byte[] input, Stream output)
      {
         Compress(input, 0, input.Length, output);
      }

      /// <summary>
      /// LZ77 compress input in the memory block to the output stream.
      /// </summary>
      public unsafe void Compress(byte[] input, int start, int length, Stream output)
      {
         this.input = input;
         this.output = output;
         // Reallocated on every call, because the table holds raw pointers into input that is
         // pinned only during this call.
         savedPtrs = new byte*[0x8000];
         fixed (byte* array = input)
         {
            startPtr = array + start;
            endPtr = startPtr + length;
            literalStartPtr = startPtr;
            // Matching starts four bytes in, so the first match can only follow a literal run of
            // at least four bytes, which gets its own length opcode.
            currentPtr = startPtr + 4;
            int controlCount = 0;
            int controlOpcode = 0;
            int matchLength = 0;
            int matchFileOffset = 0;
            // The last 19 bytes are never match candidates and go out as trailing literals. Input
            // of 23 bytes or fewer skips the loop and is written entirely as literals.
            while (currentPtr < endPtr - 19)
            {
               // Search for the (longest) match.
               if (!FindMatch(out matchLength, out matchFileOffset))
               {
                  currentPtr++;
                  continue;
               }
               // We found a match.
               int numLiteralBytes = (int)(currentPtr - literalStartPtr);
               // A match is written only once the literal run after it is known, because
               // WriteMatch packs runs of one to three literals into its own second byte.
               if (controlCount > 0)
                  WriteMatch(controlOpcode, controlCount, numLiteralBytes);
               WriteLiterals(numLiteralBytes);
               currentPtr += matchLength;
               literalStartPtr = currentPtr;
               controlCount = matchLength;
               controlOpcode = matchFileOffset;
            }
            int extraCount = (int)(endPtr - literalStartPtr);
            if (controlCount > 0)
               WriteMatch(controlOpcode, controlCount, extraCount);
            WriteLiterals(extraCount);
            // The 0x11 0x00 0x00 end marker, which the decompressor stops on.
            output.WriteByte(0x11);
            output.WriteByte(0);
            output.WriteByte(0);
         }
      }

      private static int ComputeHash(byte byte0, byte byte1, byte byte2, byte byte3)
      {
         int valueInt23 = (((byte3 << 6) ^ byte2) << 5 ^ byte1) << 5 ^ byte0;
         int hashValue = valueInt23 + (valueInt23 >> 5);
         // Fifteen bits index the 0x8000 entries of savedPtrs.
         return hashValue & 0x7fff; // 15-bit
      }

      /// <summary>
      /// Write a long length.
      /// </summary>
      /// <remarks>
      /// Writes a zero for each 255 the length exceeds 255, followed by the remainder.
      /// </remarks>
      /// <param name="length">The length.</param>
      private void WriteLongLength(int length)
      {
         if (length <= 0)
            throw new ArgumentException("Length must be larger than zero.");
         // Example: 300 is written as 0, 45; 255 as a single 255; 510 as 0, 255.
         while (length > 255)
         {
            output.WriteByte(0);
            length -= 255;
         }
         output.WriteByte((byte)length);
      }

      /// <summary>
      /// Write an opcode for a longer encoded length.
      /// </summary>
      /// <param name="opcode">Opcode prefix of the length to encode.</param>
      /// <param name="length">Length value to encode.</param>
      /// <param name="mask">Bit mask that indicates the range of length values.</param>
      private void WriteLengthOpcode(int opcode, int length, int mask)
      {
         if (length <= 0)
            throw new ArgumentException("Length must be larger than zero.");
         if (mask <= 0)
            throw new ArgumentException("Mask must be larger than zero.");
         // Short lengths fit in the opcode as length - 2; longer ones write the bare opcode
         // followed by the excess over mask. Example: a literal run of 5 becomes
         // WriteLengthOpcode(0, 4, 17), which writes 0x02; a run of 20 writes 0x00 then 2.
         if (length <= mask)
         {
            opcode |= length - 2;
            output.WriteByte((byte)opcode);
         }
         else
         {
            output.WriteByte((byte)opcode);
            WriteLongLength(length - mask);
         }
      }

      /// <summary>
      /// Emit literal data starting at the literal start position.
      /// </summary>
      /// <param name="length">Number of bytes to write.</param>
      private unsafe void WriteLiterals(int length)
      {
         if (length > 0)
         {
            // Runs of one to three literals get no opcode here; their count is carried in the low
            // bits of the preceding match.
            if (length > 3)
               WriteLengthOpcode(0, length - 1, 17);
            byte* ptr1 = literalStartPtr;
            for (int i = 0; i < length; i++)
            {
               output.WriteByte(ptr1[0]);
               ptr1++;
            }
         }
      }

      private void WriteMatch(int offset, int length, int lit)
      {
         int opcode2, codeopcode2;
         // There are three forms. One opcode byte handles length below 15 with offset up to 0x400.
         // 0x20 opcodes handle offsets up to 0x4000. 0x10 opcodes handle anything farther, with
         // bit 14 of the reduced offset moved into opcode bit 3. Example: length 3, offset 1 gives
         // 0x40, 0x00.
         if ((length < 15) && (offset <= 0x400))
         {
            offset--;
            opcode2 = (((length + 1) << 4) | ((offset & 3) << 2));
            codeopcode2 = offset >> 2;
         }
         else
         if (offset <= 0x4000)
         {
            offset--;
            WriteLengthOpcode(0x20, length, 33);
            opcode2 = (offset & 0xFF) << 2;
            codeopcode2 = offset >> 6;
         }
         else
         {
            // Offsets up to 49151 reduce to at most 0x7FFF, 15 bits, which is why FindMatch
            // rejects anything farther.
            offset -= 0x4000;
            WriteLengthOpcode(0x10 | ((offset >> 11) & 8), length, 9);
            opcode2 = (offset & 0xFF) << 2;
            codeopcode2 = offset >> 6;
         }
         // Zero, or four and more literals, leave the low bits clear, so the decompressor reads a
         // literal-length opcode next.
         if (lit < 4)
            opcode2 |= lit;
         output.WriteByte((byte)opcode2);
         output.WriteByte((byte)codeopcode2);
      }

      /// <summary>
      /// Find the (longest) match at the current file position.
      /// </summary>
      /// <param name="matchLength">The length of the match in bytes. </param>
      /// <param name="matchFileOffset">The relative file offset of the match to the current file position.</param>
      /// <returns><c>true</c> if an acceptable match has be found, <c>false</c> otherwise.</returns>
      private unsafe bool FindMatch(out int matchLength, out int matchFileOffset)
      {
         matchLength = 0;
         byte val0 = *(currentPtr + 0);
         byte val1 = *(currentPtr + 1);
         byte val2 = *(currentPtr + 2);
         byte val3 = *(currentPtr + 3);
         int hash = ComputeHash(val0, val1, val2, val3);
         byte* savedPtr = savedPtrs[hash];
         matchFileOffset = (int)(currentPtr - savedPtr);
         // Empty slots hold null, which compares below startPtr and is rejected.
         if (savedPtr >= startPtr && matchFileOffset <= 49151)
         {
            // A far candidate whose fourth byte differs is retried in a second slot derived from
            // the hash; if that also fails, the current position is stored in that slot.
            if (matchFileOffset > 1024 && val3 != savedPtr[3])
            {
               hash &= 0x07ff; 
               hash ^= 0x401f;
               savedPtr = savedPtrs[hash];
               matchFileOffset = (int)(currentPtr - savedPtr);
               if (savedPtr < startPtr || matchFileOffset > 49151 || (matchFileOffset > 1024 && val3 != savedPtr[3]))
               {
                  // No match at all.
                  savedPtrs[hash] = currentPtr;
                  return false;
               }
            }
            if (val0 == *savedPtr && val1 == savedPtr[1] && val2 == savedPtr[2])
            {
               matchLength = 3;
               byte* savedPtrPtr = savedPtr + 3;
               byte* matchPtr = currentPtr + 3;
               // A match may run on into the bytes being encoded; the decompressors copy byte by
               // byte, so such overlapping matches still decode.
               while (matchPtr < endPtr && *savedPtrPtr++ == *matchPtr++)
                  matchLength += 1;
            }
         }
         savedPtrs[hash] = currentPtr;
         return matchLength >= 3;
      }

      /// <summary>
      /// Pointers of start of occurrences of 4-byte sequences in the input so far.
      /// </summary>
      private unsafe byte*[] savedPtrs = new byte*[0x8000];
   }
}
