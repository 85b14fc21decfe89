/*
 * Converts primitive values to and from big-endian byte arrays by wrapping BitConverter, which
 * works in host byte order. Writing takes the host-order bytes from BitConverter and reverses them
 * in place with a 2-, 4- or 8-byte swap chosen by the value's width. Reading copies the wanted
 * bytes into a fresh array in reverse order and hands that to BitConverter at index 0. The
 * reversal always runs whatever the host order, so the result is big-endian on a little-endian
 * host.
 */
using System;
using System.Text;

namespace CryptoUtilities {
  // Explicit Big-Endian Byte-Conversion when sourcecode applies explicit reversal of byte arrays

  internal class ByteOrderConverter : ad {
    /// <summary>
    /// On a little-endian host, the char 'A' (65) comes from BitConverter as {65, 0} and leaves as
    /// {0, 65}.
    /// </summary>
    public byte[] GetBytes ( char a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt16LandBE(b) ; return b ; }
    public byte[] GetBytes ( short a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt16LandBE(b) ; return b ; }
    public byte[] GetBytes ( ushort a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt16LandBE(b) ; return b ; }
    /// <summary>
    /// On a little-endian host, the int 0x01020304 comes from BitConverter as {04, 03, 02, 01} and
    /// is swapped to {01, 02, 03, 04}, most significant byte first.
    /// </summary>
    public byte[] GetBytes ( int a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt32LandBE(b) ; return b ; }
    public byte[] GetBytes ( uint a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt32LandBE(b) ; return b ; }
    public byte[] GetBytes ( long a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt64LandBE(b) ; return b ; }
    public byte[] GetBytes ( ulong a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt64LandBE(b) ; return b ; }
    /// <summary>
    /// double shares the 8-byte swap of long, and float the 4-byte swap of int, because their IEEE
    /// 754 bit patterns are reversed byte by byte just like integers.
    /// </summary>
    public byte[] GetBytes ( double a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt64LandBE(b) ; return b ; }
    public byte[] GetBytes ( float a ) { byte[] b = System.BitConverter.GetBytes(a) ; ByteOrderConverter.RevUInt32LandBE(b) ; return b ; }

    /// <summary>
    /// Only the first 2, 4 or 8 bytes are read, depending on the type, and the caller's array is
    /// never changed because the reversal goes into a new array. A shorter array throws
    /// IndexOutOfRangeException inside the BigEndian helpers.
    /// </summary>
    public char ToChar ( byte[] a ) { return System.BitConverter.ToChar(ByteOrderConverter.BigEndian2(a),0) ; }
    public short ToInt16 ( byte[] a ) { return System.BitConverter.ToInt16(ByteOrderConverter.BigEndian2(a),0) ; }
    public ushort ToUInt16 ( byte[] a ) { return System.BitConverter.ToUInt16(ByteOrderConverter.BigEndian2(a),0) ; }
    public int ToInt32 ( byte[] a ) { return System.BitConverter.ToInt32(ByteOrderConverter.BigEndian4(a),0) ; }
    public uint ToUInt32 ( byte[] a ) { return System.BitConverter.ToUInt32(ByteOrderConverter.BigEndian4(a),0) ; }
    public long ToInt64 ( byte[] a ) { return System.BitConverter.ToInt64(ByteOrderConverter.BigEndian8(a),0) ; }
    public ulong ToUInt64 ( byte[] a ) { return System.BitConverter.ToUInt64(ByteOrderConverter.BigEndian8(a),0) ; }
    public double ToDouble ( byte[] a ) { return System.BitConverter.ToDouble(ByteOrderConverter.BigEndian8(a),0) ; }
    public float ToSingle ( byte[] a ) { return System.BitConverter.ToSingle(ByteOrderConverter.BigEndian4(a),0) ; }

    /// <summary>
    /// These overloads read the value starting at index b, so bytes b through b+1, b+3 or b+7 must
    /// exist. For example, {0, 0, 1} read with ToInt16 at offset 1 gives 1.
    /// </summary>
    public char ToChar ( byte[] a , int b ) { return System.BitConverter.ToChar(ByteOrderConverter.BigEndian2(a,b),0) ; }
    public short ToInt16 ( byte[] a , int b ) { return System.BitConverter.ToInt16(ByteOrderConverter.BigEndian2(a,b),0) ; }
    public ushort ToUInt16 ( byte[] a , int b ) { return System.BitConverter.ToUInt16(ByteOrderConverter.BigEndian2(a,b),0) ; }
    public int ToInt32 ( byte[] a , int b ) { return System.BitConverter.ToInt32(ByteOrderConverter.BigEndian4(a,b),0) ; }
    public uint ToUInt32 ( byte[] a , int b ) { return System.BitConverter.ToUInt32(ByteOrderConverter.BigEndian4(a,b),0) ; }
    public long ToInt64 ( byte[] a , int b ) { return System.BitConverter.ToInt64(ByteOrderConverter.BigEndian8(a,b),0) ; }
    public ulong ToUInt64 ( byte[] a , int b ) { return System.BitConverter.ToUInt64(ByteOrderConverter.BigEndian8(a,b),0) ; }
    public double ToDouble ( byte[] a , int b ) { return System.BitConverter.ToDouble(ByteOrderConverter.BigEndian8(a,b),0) ; }
    public float ToSingle ( byte[] a , int b ) { return System.BitConverter.ToSingle(ByteOrderConverter.BigEndian4(a,b),0) ; }

    /// <summary>
    /// Swaps in place, so the caller's array changes; it needs at least 2 elements and touches only
    /// indexes 0 and 1.
    /// </summary>
    private static void RevUInt16LandBE ( byte[] a ) {
      byte x = a[0] ;
      a[0] = a[1] ;
      a[1] = x ;
    }

    /// <summary>
    /// Swapping the outer pair and then the inner pair reverses exactly the first four bytes.
    /// </summary>
    private static void RevUInt32LandBE ( byte[] a ) {
      byte x = a[0] ;
      a[0] = a[3] ;
      a[3] = x ;
      x = a[1] ;
      a[1] = a[2] ;
      a[2] = x ;
    }

    /// <summary>
    /// Four pairwise swaps, working from the outside in, reverse the first eight bytes; any bytes
    /// past index 7 stay where they are.
    /// </summary>
    private static void RevUInt64LandBE ( byte[] a ) {
      byte x = a[0] ;
      a[0] = a[7] ;
      a[7] = x ;
      x = a[1] ;
      a[1] = a[6] ;
      a[6] = x ;
      x = a[2] ;
      a[2] = a[5] ;
      a[5] = x ;
      x = a[3] ;
      a[3] = a[4] ;
      a[4] = x ;
    }

    private static byte[] BigEndian2 ( byte[] a ) { return new byte[] { a[1], a[0] } ; }
    private static byte[] BigEndian4 ( byte[] a ) { return new byte[] { a[3], a[2], a[1], a[0] } ; }
    private static byte[] BigEndian8 ( byte[] a ) { return new byte[] { a[7], a[6], a[5], a[4], a[3], a[2], a[1], a[0] } ; }

    /// <summary>
    /// Index o holds the most significant byte of the big-endian value and becomes the last element
    /// of the little-endian copy.
    /// </summary>
    private static byte[] BigEndian2 ( byte[] a , int o ) { return new byte[] { a[1+o], a[0+o] } ; }
    private static byte[] BigEndian4 ( byte[] a , int o ) { return new byte[] { a[3+o], a[2+o], a[1+o], a[0+o] } ; }
    private static byte[] BigEndian8 ( byte[] a , int o ) { return new byte[] { a[7+o], a[6+o], a[5+o], a[4+o], a[3+o], a[2+o], a[1+o], a[0+o] } ; }

  }

}
