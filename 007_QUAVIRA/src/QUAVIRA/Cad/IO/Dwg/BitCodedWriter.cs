using System;
using System.IO;
using System.Text;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
    /// <summary>
    /// A writer with bit coded shorts, long values and handles.
    /// </summary>
    internal class BitCodedWriter : UnicodeWriter
    {
        public BitCodedWriter(Stream stream, Encoding encoding, DxfVersion version, Action<DxfObject> objectWrittenEventHandler)
            : base(stream, encoding, version, objectWrittenEventHandler)
        {
        }

        /// <summary>
        /// Zero is rejected. Values up to 255 are stored as code 0 and one byte. Values 496..751
        /// are stored as code 1 and the value minus 496 (for example 500 gives byte 4). All other
        /// values are stored as code 2 and a raw short.
        /// </summary>
        public override void WriteBitShortChecked(Int16 value)
        {
            if (tracer != null)
            {
                tracer.BeginEntry(DwgTraceKind.SectionNumber, value);
            }
            if (value == 0)
            {
                throw new Exception(
                    StringLookup.GetString(66358) + value + StringLookup.GetString(66332));
            }
            else if (value <= 255)
            {
                WriteBitCode(0);
                WriteByte((byte)value);
            }
            else if (value >= 496 && value <= 751)
            {
                WriteBitCode(1);
                WriteByte((byte)(value - 496));
            }
            else
            {
                WriteBitCode(2);
                WriteRawShort(value);
            }
            if (tracer != null)
            {
                tracer.EndEntry();
            }
        }

        /// <summary>
        /// Writes an n byte unsigned value that was RC encoded.
        /// </summary>
        /// <param name="value"></param>
        public override void WriteBitLongLong(long value)
        {
            if (tracer != null)
            {
                tracer.BeginEntry(DwgTraceKind.SectionSize, value);
            }
            // Find out the number of bytes needed to write this number.
            byte byteCount = 0;
            UInt64 v = (UInt64)value;
            while (v != 0u)
            {
                v >>= 8;
                byteCount++;
            }

            // Write a 3-bit number with the number of bytes.
            WriteBitFlags3(byteCount);

            // Write out the number byte by byte.
            v = (UInt64)value;
            // Bytes go least significant first. For example, 0x1234 writes 0x34 and then 0x12.
            for (int i = 0; i < byteCount; i++)
            {
                byte b = (byte)(v & 0xFFu);
                WriteByte(b);
                v >>= 8;
            }
            if (tracer != null)
            {
                tracer.EndEntry();
            }
        }

        /// <summary>
        /// Writes a 3-bit value.
        /// </summary>
        /// <param name="value"></param>
        protected void WriteBitFlags3(byte value)
        {
            if (tracer != null)
            {
                tracer.BeginEntry(DwgTraceKind.MergeValue, value);
            }
            // The most significant of the three bits is written first.
            WriteBit((value & 0x04) != 0);
            WriteBit((value & 0x02) != 0);
            WriteBit((value & 0x01) != 0);
            if (tracer != null)
            {
                tracer.EndEntry();
            }
        }

        /// <summary>
        /// Writes the handle of a referenced object.
        /// </summary>
        /// <param name="handle"></param>
        public override void ReserveBits(long handle)
        {
            if (tracer != null)
            {
                tracer.BeginEntry(DwgTraceKind.ReferenceHandle, handle);
            }
            // One to three 16-bit words are written, most significant part first. Every word after
            // the first has bit 15 set. Handles must be below 2^45.
            if (handle > 0)
            {
                // Relative offset, unsigned, data bits only, variable number of bytes.
                if (handle < 0x8000L)
                {
                    // Bits 0..14.
                    WriteRawUShort((ushort)(handle));
                }
                else if (handle < 0x40000000L)
                {
                    // Bits 15..30.
                    WriteRawUShort((ushort)((handle >> 15) & 0xffffL));
                    // Bits 0..14 + bit 15 which indicates that there's more data of the long form in the next byte.
                    WriteRawUShort((ushort)((handle & 0x7fffL) | 0x8000L));
                }
                else if (handle < 0x200000000000L)
                {
                    // Bits 30..45.
                    WriteRawUShort((ushort)((handle >> 30) & 0xffffL));
                    // Bits 15..29 + bit 15 which indicates that there's more data of the long form in the next byte.
                    WriteRawUShort((ushort)(((handle >> 15) & 0x7fffL) | 0x8000L));
                    // Bits 0..14 + bit 15 which indicates that there's more data of the long form in the next byte.
                    WriteRawUShort((ushort)((handle & 0x7fffL) | 0x8000L));
                }
                else
                {
                    throw (new Exception(
                        StringLookup.GetString(66330) + handle.ToString() +
                        StringLookup.GetString(66782)));
                }
            }
            // The trailing bit tells whether handle words came before it.
            WriteBit(handle > 0);
            if (tracer != null)
            {
                tracer.EndEntry();
            }
        }
    }
}
