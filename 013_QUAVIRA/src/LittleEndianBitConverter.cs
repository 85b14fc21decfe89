/*
 * Converts between numbers and byte arrays with the lowest-order byte first, on any host byte
 * order. Integer reads combine bytes with shifts and ORs. The wider and unsigned reads build on
 * ToInt32. Doubles go through their 64-bit pattern. Only floats copy four bytes, reverse them on
 * big-endian hosts and hand them to BitConverter. The writers mirror the readers.
 */
using System;

/// <summary>
/// Reads and writes values least significant byte first, whatever the machine's byte order.
/// </summary>
internal static class LittleEndianBitConverter
{
    public static int ToInt32(byte[] value)
    {
        return ToInt32(value, 0);
    }

    public static int ToInt32(byte[] value, int startIndex)
    {
        // Indexes startIndex through startIndex + 3 must exist, or the array access throws; bytes
        // 01 02 03 04 give 0x04030201.
        return value[startIndex] | (value[startIndex + 1] << 8) | (value[startIndex + 2] << 16) | (value[startIndex + 3] << 24);
    }

    public static short ToInt16(byte[] value, int startIndex = 0)
    {
        return (short)(value[startIndex] | (value[startIndex + 1] << 8));
    }

    public static ushort ToUInt16(byte[] value, int startIndex = 0)
    {
        return (ushort)ToInt16(value, startIndex);
    }

    public static uint ToUInt32(byte[] value, int startIndex = 0)
    {
        return (uint)ToInt32(value, startIndex);
    }

    public static long ToInt64(byte[] value, int startIndex = 0)
    {
        // The low half is cast to uint first, so a set top bit in it (say 0xFFFFFFFF) is not
        // sign-extended over the high 32 bits.
        return (uint)ToInt32(value, startIndex) | ((long)ToInt32(value, startIndex + 4) << 32);
    }

    public static ulong ToUInt64(byte[] value, int startIndex = 0)
    {
        return (ulong)ToInt64(value, startIndex);
    }

    public static double ToDouble(byte[] value, int startIndex = 0)
    {
        return BitConverter.Int64BitsToDouble(ToInt64(value, startIndex));
    }

    public static float ToSingle(byte[] value, int startIndex = 0)
    {
        byte[] bytes = new byte[4];
        // Working on a copy leaves the caller's array unreversed.
        Array.Copy(value, startIndex, bytes, 0, 4);
        if (!BitConverter.IsLittleEndian)
            Array.Reverse(bytes);
        return BitConverter.ToSingle(bytes, 0);
    }

    public static byte[] GetBytes(short value)
    {
        return new byte[] { (byte)value, (byte)(value >> 8) };
    }

    public static byte[] GetBytes(ushort value)
    {
        return GetBytes((short)value);
    }

    public static byte[] GetBytes(int value)
    {
        return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
    }

    public static byte[] GetBytes(uint value)
    {
        return GetBytes((int)value);
    }

    public static byte[] GetBytes(long value)
    {
        byte[] bytes = new byte[8];
        // Byte i takes bits 8i to 8i+7 of the value; the cast drops the rest.
        for (int i = 0; i < 8; i++)
            bytes[i] = (byte)(value >> (8 * i));
        return bytes;
    }

    public static byte[] GetBytes(ulong value)
    {
        return GetBytes((long)value);
    }

    public static byte[] GetBytes(double value)
    {
        return GetBytes(BitConverter.DoubleToInt64Bits(value));
    }

    public static byte[] GetBytes(float value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        if (!BitConverter.IsLittleEndian)
            Array.Reverse(bytes);
        return bytes;
    }
}
