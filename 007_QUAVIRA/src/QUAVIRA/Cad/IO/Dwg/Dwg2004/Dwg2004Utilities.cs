using System;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// Constants and helpers for DWG 2004 files.
   /// </summary>
   internal class Dwg2004Utilities
   {
      /// <summary>
      /// Size of a page header: 0x80.
      /// </summary>
      public const int PageHeaderSize = 0x80;
      /// <summary>
      /// Header length: 0x6C.
      /// </summary>
      public const int HeaderLength = 0x6C;
      /// <summary>
      /// Block size: 0x80.
      /// </summary>
      public const int BlockSize = 0x80;
      /// <summary>
      /// Size of a section header: 0x20.
      /// </summary>
      public const int SectionHeaderSize = 0x20;
      /// <summary>
      /// Section alignment: 0x20.
      /// </summary>
      public const int SectionAlignment = 0x20;
      /// <summary>
      /// Length of the random table.
      /// </summary>
      public const int RandomTableLength = 256;

      /// <summary>
      /// Pseudo random byte table.
      /// </summary>
      public static readonly byte[] randomTable;
      /// <summary>
      /// Section page magic number.
      /// </summary>
      public const int SectionMagic1 = 0x41630E3B;
      /// <summary>
      /// Section page magic number.
      /// </summary>
      public const int SectionMagic2 = 0x4163003B;
      /// <summary>
      /// Section page magic number.
      /// </summary>
      public const int SectionMagic3 = 0x4163043B;
      /// <summary>
      /// Section page magic number.
      /// </summary>
      public const int SectionMagic4 = 0x4164536B;

      /// <summary>
      /// Runs once, before the class is first used. Each entry takes bits 16 to 23 of a state that
      /// is multiplied and incremented per step. This relies on int overflow wrapping, as it does
      /// in the default unchecked context.
      /// </summary>
      static Dwg2004Utilities()
      {
         randomTable = new byte[256];

         int seedInt15 = 1;
         for (int cnt = 0; cnt < 256; cnt++)
         {
            seedInt15 *= 0x343FD;
            seedInt15 += 0x269EC3;
            randomTable[cnt] = (byte)(seedInt15 >> 16);
         }
      }

      /// <summary>
      /// Returns the number of bits needed to round a bit length up to a multiple of 32. Examples:
      /// 1 gives 31, 32 gives 0, 33 gives 31, and 0 gives 0.
      /// </summary>
      public static int GetPaddingBits(int length)
      {
         return 31 - ((length + 32 - 1) % 32);
      }

      /// <summary>
      /// Compute the adler32 checksum of a memory block.
      /// </summary>
      /// <param name="adler">Start adler32 value to update from.</param>
      /// <param name="buffer">Memory buffer to update adler32 with.</param>
      /// <param name="start">The start of the memory buffer.</param>
      /// <param name="length">The length of the memory buffer.</param>
      /// <returns>Updated adler32 value.</returns>
      public static unsafe uint UpdateAdler32(uint adler, byte[] buffer, int start, int length)
      {
         // Pass 1 as the start value for a new checksum, or a previous result to continue it over
         // the next block.
         uint s1 = adler & 0xffff;
         uint s2 = (adler >> 16);

         // Callers must keep start + length within the buffer; pointer access here has no bounds
         // check.
         fixed (byte* bufferStart = buffer)
         {
            byte* ptr = bufferStart + start;
            while (length != 0)
            {
               // Blocks of at most 5552 bytes keep s2 from overflowing 32 bits before the modulo.
               // 65521 is the Adler-32 modulus, the largest prime below 65536.
               int k = System.Math.Min(5552, length);
               length -= k;
               for (int i = 0; i < k; i++)
               {
                  s1 += *ptr;
                  s2 += s1;
                  ptr++;
               }
               s1 %= 65521;
               s2 %= 65521;
            }
         }

         return (s2 << 16) | s1;
      }
   }
}
