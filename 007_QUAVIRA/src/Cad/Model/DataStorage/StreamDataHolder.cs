/*
 * Holds a raw byte payload as a Stream for a DWG object. ReadHeader captures size bytes from the
 * binary stream's base stream, ReadStream hands that stream back, and WriteData emits a 32-bit
 * length followed by the bytes.
 */
using System;
using System.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;
using QUAVIRA.IO;

namespace QUAVIRA.Cad.Model.DataStorage
{
    internal class StreamDataHolder : ObjectPayload, IDumpable
    {
        private Stream _data;

        public Stream Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public override string ToString()
        {
            return String.Format("Data: {0} bytes", _data == null ? 0 : _data.Length);
        }

        public override Stream ReadStream(DocumentData.DwgModelSerializer serializer)
        {
            return _data;
        }

        public override void ReadHeader(DwgBinaryStream stream, uint size)
        {
            _data = new PagedMemoryStream(stream.BaseStream, size);
        }

        public override void WriteData(DwgBinaryStream stream)
        {
            // A null payload is written as a zero length with no bytes after it, the same zero
            // that ToString reports.
            stream.WriteUInt32(_data == null ? 0 : (uint)_data.Length);
            if (_data != null)
            {
                StreamUtil.Forward(_data, stream.BaseStream);
            }
        }

        public void Dump(DumpWriter writer)
        {
            writer.WriteField("Data", _data);
        }
    }
}
