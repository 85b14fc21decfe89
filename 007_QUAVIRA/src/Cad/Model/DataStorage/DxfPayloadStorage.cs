/*
 * Reads and writes one typed value for a DXF record, with Flags choosing the value kind. On read,
 * TryReadGroup first lets the base record take its own groups. It then turns the current token
 * into a GroupValue stored in Owner, and for binary kinds it gathers a run of 310 chunks into one
 * stream. On write, WriteToDxf emits the base record, then the value under a group code chosen by
 * the kind, and splits binary data back into 310 chunks. Flags must be set before either call,
 * since it decides both how a token is parsed and which code is written.
 */
using System;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.IO;

namespace QUAVIRA.Cad.Model.DataStorage
{
    internal class DxfPayloadStorage : DxfRecord
    {
        public DxfPayloadStorage()
        {
        }

        /// <summary>
        /// Returns true when the current group was consumed, either by the base record or by the
        /// value parsing below; false lets the caller offer the group elsewhere.
        /// </summary>
        protected override bool TryReadGroup(DxfReader reader)
        {
            bool handled = base.TryReadGroup(reader);

            if (!handled)
            {
                handled = true;
                // Flags chooses how the token is parsed, so it has to be set before the value
                // group is read.
                switch (Flags)
                {
                    case ValueKind.Undefined:
                        break;

                    case ValueKind.Bool:
                    case ValueKind.String:
                    case ValueKind.SByte:
                    case ValueKind.Int16:
                    case ValueKind.Int32:
                    case ValueKind.Int64:
                    case ValueKind.Byte:
                    case ValueKind.UInt16:
                    case ValueKind.UInt32:
                    case ValueKind.Single:
                    case ValueKind.Double:
                        // Scalar and string kinds keep the token's own group code with its value;
                        // WriteToDxf later uses that stored code for strings and to interpret Bool
                        // values.
                        Owner = new GroupValue(reader.CurrentToken.GroupCode, reader.CurrentToken.Value);
                        reader.AdvanceToken();
                        break;

                    case ValueKind.Handle:
                        // Group 161 keeps the token value as read; any other code is taken as a
                        // handle string and parsed with DxfHandledObject.Parse.
                        if (reader.CurrentToken.GroupCode == 161)
                        {
                            Owner = new GroupValue(reader.CurrentToken.GroupCode, reader.CurrentToken.Value);
                        }
                        else
                        {
                            Owner = new GroupValue(reader.CurrentToken.GroupCode, DxfHandledObject.Parse(reader.CurrentToken.StringValue));
                        }
                        reader.AdvanceToken();
                        break;

                    case ValueKind.Bytes:
                    case ValueKind.Stream:
                        {
                            // The current token holds the declared total byte count, used only as
                            // the initial size of the stream; the data itself follows in
                            // consecutive 310 groups.
                            int size = (int)reader.CurrentToken.Value;
                            reader.AdvanceToken();
                            PagedMemoryStream stream = null;
                            while (reader.CurrentToken.GroupCode == 310)
                            {
                                // The stream and Owner are created on the first 310 chunk only, so
                                // if no chunk follows the size group, Owner is left unchanged;
                                // Owner records group code 310, not the size group's code.
                                if (stream == null)
                                {
                                    stream = new PagedMemoryStream(size);
                                    Owner = new GroupValue(reader.CurrentToken.GroupCode, stream);
                                }
                                // Each chunk is appended in order; the loop stops at the first
                                // token whose group code is not 310 and leaves that token current
                                // for the next read.
                                byte[] chunk = (byte[])reader.CurrentToken.Value;
                                stream.Write(chunk, 0, chunk.Length);
                                reader.AdvanceToken();
                            }
                            if (stream != null)
                            {
                                // Rewinding lets later readers see the data from its first byte.
                                stream.Position = 0L;
                            }
                        }
                        break;

                    default:
                        // Kinds not listed report the group as not handled.
                        handled = false;
                        break;
                }
            }

            return handled;
        }

        /// <summary>
        /// Writes the base record first, then exactly one value, or a size group plus its chunks,
        /// chosen by Flags; Undefined and unknown kinds throw.
        /// </summary>
        public override void WriteToDxf(DxfWriter writer)
        {
            base.WriteToDxf(writer);

            switch (Flags)
            {
                case ValueKind.Bool:
                    {
                        bool value;
                        // A Bool value may have been stored from a group whose type is bool or a
                        // 16-bit integer. The stored group code's value type decides how it is
                        // read, a short counts as true when non-zero, and any other type throws.
                        GroupValueType valueType = DxfGroupCodeTable.GetValueType(Owner.GroupCode);
                        switch (valueType)
                        {
                            case GroupValueType.Bool:
                                value = (bool)Owner.Value;
                                break;
                            case GroupValueType.Int16:
                            case GroupValueType.UInt16:
                                value = Owner.ShortValue != 0;
                                break;
                            default:
                                throw new Exception(StringLookup.GetString(43163) + valueType.ToString() + StringLookup.GetString(43121));
                        }
                        writer.WriteValue(291, value);
                    }
                    return;

                case ValueKind.String:
                    // Strings are written under the group code they were read or stored with;
                    // every other kind uses a fixed code.
                    writer.WriteValue(Owner.GroupCode, Owner.Value);
                    return;

                case ValueKind.SByte:
                    writer.WriteValue(281, Owner.Value);
                    return;

                case ValueKind.Int16:
                    writer.WriteValue(70, Owner.ShortValue);
                    return;

                case ValueKind.Int32:
                    writer.WriteValue(92, Owner.Value);
                    return;

                case ValueKind.Int64:
                    writer.WriteValue(160, Owner.Value);
                    return;

                case ValueKind.Byte:
                    writer.WriteValue(282, Owner.Value);
                    return;

                case ValueKind.UInt16:
                    writer.WriteValue(71, Owner.UShortValue);
                    return;

                case ValueKind.UInt32:
                    writer.WriteValue(93, Owner.Value);
                    return;

                case ValueKind.Handle:
                    writer.WriteValue(320, Owner.Value);
                    return;

                case ValueKind.Single:
                    writer.WriteValue(41, Owner.Value);
                    return;

                case ValueKind.Double:
                    writer.WriteValue(40, Owner.Value);
                    return;

                case ValueKind.Bytes:
                case ValueKind.Stream:
                    {
                        // A missing binary value throws instead of writing a size group.
                        if (Owner.Value == null)
                        {
                            throw new Exception(StringLookup.GetString(43135));
                        }

                        byte[] bytes = Owner.Value as byte[];
                        if (bytes != null)
                        {
                            // The 94 group carries the total length, then the data follows in 310
                            // chunks of up to 127 bytes. For 300 bytes, chunkCount is 2 and covers
                            // 254 bytes, and the remaining 46 bytes go into the last chunk.
                            writer.WriteValue(94, bytes.Length);
                            int chunkCount = bytes.Length / 127;
                            // One buffer is reused for every full chunk; each slice is copied into
                            // it just before it is written.
                            byte[] chunk = new byte[127];
                            for (int i = 0; i < chunkCount; i++)
                            {
                                Array.Copy(bytes, i * 127, chunk, 0, 127);
                                writer.WriteValue(310, chunk);
                            }
                            int remainder = bytes.Length % 127;
                            byte[] tail = new byte[remainder];
                            Array.Copy(bytes, bytes.Length - remainder, tail, 0, remainder);
                            writer.WriteValue(310, tail);
                            return;
                        }

                        Stream stream = Owner.Value as Stream;
                        if (stream != null)
                        {
                            // The caller's position is saved and restored at the end, and the
                            // stream is rewound so that its whole content is written wherever it
                            // stood.
                            long position = stream.Position;
                            stream.Position = 0L;
                            writer.WriteValue(94, (int)stream.Length);
                            int chunkCount = (int)stream.Length / 127;
                            byte[] chunk = new byte[127];
                            for (int i = 0; i < chunkCount; i++)
                            {
                                stream.Read(chunk, 0, 127);
                                writer.WriteValue(310, chunk);
                            }
                            int remainder = (int)stream.Length % 127;
                            byte[] tail = new byte[remainder];
                            stream.Read(tail, 0, remainder);
                            writer.WriteValue(310, tail);
                            stream.Position = position;
                            return;
                        }

                        // Binary kinds accept only a byte array or a Stream; any other value type
                        // throws with the type name.
                        throw new Exception(StringLookup.GetString(43104) + Owner.Value.GetType());
                    }

                case ValueKind.Undefined:
                    throw new Exception();

                default:
                    throw new Exception();
            }
        }
    }
}
