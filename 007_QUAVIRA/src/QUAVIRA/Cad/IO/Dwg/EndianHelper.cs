/*
 * Writes integers and floating-point values to a stream in little-endian byte order, whatever the
 * byte order of the host. The two UInt32 conversions have identical bodies: on a little-endian
 * host they return the value unchanged, and on a big-endian host they reverse its four bytes, so
 * applying either one twice gives back the original value. Each Write method takes the bytes from
 * BitConverter and writes them as they are on a little-endian host, or one at a time from the
 * highest index down on a big-endian host, so the stream always gets the least significant byte
 * first.
 */
namespace QUAVIRA.Cad.IO.Dwg;

using System;
using System.IO;

internal class EndianHelper {
    /// <summary>
    /// Example: 0x11223344 comes back as 0x11223344 on a little-endian host and as 0x44332211 on a
    /// big-endian one.
    /// </summary>
    public static uint ToBigEndianUInt32(uint value) {
        uint num = value;
        if (!BitConverter.IsLittleEndian) {
            byte[] bytes = BitConverter.GetBytes(value);
            num = BitConverter.ToUInt32(new byte[4] {
                bytes[3],
                bytes[2],
                bytes[1],
                bytes[0]
            }, 0);
        }

        return num;
    }

    public static uint FromBigEndianUInt32(uint value) {
        uint num = value;
        if (!BitConverter.IsLittleEndian) {
            byte[] bytes = BitConverter.GetBytes(value);
            num = BitConverter.ToUInt32(new byte[4] {
                bytes[3],
                bytes[2],
                bytes[1],
                bytes[0]
            }, 0);
        }

        return num;
    }

    /// <summary>
    /// On a little-endian host 0x0102030405060708 is written as 08 07 06 05 04 03 02 01; on a
    /// big-endian host BitConverter yields 01 through 08, and the reverse loop writes the same
    /// eight bytes to the stream.
    /// </summary>
    public static void WriteUInt64LittleEndian(Stream stream, ulong value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 8);
        } else {
            for (int index = 7; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    public static void WriteInt64LittleEndian(Stream stream, long value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 8);
        } else {
            for (int index = 7; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    public static void WriteUInt32LittleEndian(Stream stream, uint value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 4);
        } else {
            for (int index = 3; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    public static void WriteInt32LittleEndian(Stream stream, int value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 4);
        } else {
            for (int index = 3; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    public static void WriteUInt16LittleEndian(Stream stream, ushort value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 2);
        } else {
            for (int index = 1; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    public static void WriteInt16LittleEndian(Stream stream, short value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 2);
        } else {
            for (int index = 1; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    /// <summary>
    /// Floats and doubles are written as their IEEE bit patterns, 4 and 8 bytes long, in the same
    /// least-significant-first order.
    /// </summary>
    public static void WriteSingleLittleEndian(Stream stream, float value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 4);
        } else {
            for (int index = 3; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }

    public static void WriteDoubleLittleEndian(Stream stream, double value) {
        byte[] bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) {
            stream.Write(bytes, 0, 8);
        } else {
            for (int index = 7; index >= 0; --index) {
                stream.WriteByte(bytes[index]);
            }
        }
    }
}
