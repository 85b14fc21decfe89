/*
 * Keeps a custom object that this library does not model, so its raw payload can be carried
 * through a load, edit and save. Reading fills one shared set of fields: the original class, a
 * version pair, a DXF-format flag, binary and string data streams with their bit sizes, and a list
 * of typed object references. DWG reading runs through ReadDwgFields and then ReadObjectData; DXF
 * reading runs through ReadDxfFields, which hands off to ReadProxyGraphicsFromDxf or
 * ReadEmbeddedDxf. Writing (WriteReferences for DWG, WriteDxfFields for DXF) either decodes and
 * re-encodes the payload tag by tag, when format and version allow it, or copies the stored bits
 * unchanged. References and proxy graphics are resolved only after the whole file is read, through
 * resolvers added to the builder and through ProxyObjectBuilder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.IO.Dwg.Dwg2007;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.IO;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Objects
{
    /// <summary>
    /// This class represents a proxy object from DXF or DWG.
    /// </summary>
    public class DxfProxyObject : DxfObject
    {
        /// <summary>
        /// Gets or sets the custom object class this object represents.
        /// </summary>
        /// <value>
        /// The original custom object class.
        /// </value>
        public DxfClass OriginalCustomObjectClass
        {
            get
            {
                return originalCustomObjectClass;
            }
            set
            {
                originalCustomObjectClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy graphics.
        /// </summary>
        /// <value>
        /// The proxy graphics.
        /// </value>
        public ProxyGraphics ProxyGraphics
        {
            get
            {
                return proxyGraphics;
            }
            set
            {
                proxyGraphics = value;
            }
        }

        /// <summary>
        /// Gets or sets the version as defined by the object (used for
        /// conversion).
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public DwgVersion Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        /// <summary>
        /// Gets or sets the maintenance version as defined by the object (used for
        /// conversion).
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int MaintenanceVersion
        {
            get
            {
                return maintenanceVersion;
            }
            set
            {
                maintenanceVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the original custom object data format is DXF.
        /// </summary>
        /// <value>
        /// The original custom object data format.
        /// </value>
        public bool OriginalCustomObjectDataFormatIsDxf
        {
            get
            {
                return originalCustomObjectDataFormatIsDxf;
            }
            set
            {
                originalCustomObjectDataFormatIsDxf = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the binary data in bits.
        /// </summary>
        /// <value>
        /// The size of the binary data in bits.
        /// </value>
        public long BinaryDataSizeInBits
        {
            get
            {
                return binaryDataSizeInBits;
            }
            set
            {
                binaryDataSizeInBits = value;
            }
        }

        /// <summary>
        /// Gets the binary data stream or null (if the is no binary
        /// data.
        /// </summary>
        /// <value>
        /// The binary data stream or null (if the is no binary
        /// data.
        /// </value>
        public System.IO.Stream BinaryDataStream
        {
            get
            {
                return binaryDataStream;
            }
            // Setting a stream leaves BinaryDataSizeInBits unchanged, and the writers copy only
            // that many bits from the stream, so the two values must be set together.
            set
            {
                binaryDataStream = value;
            }
        }

        /// <summary>
        /// Gets or sets size in bits of the string part of the data
        /// (not present in R2007 and later DWG files).
        /// </summary>
        /// <value>
        /// The special size of the string data in bits.
        /// </value>
        public uint StringDataSizeInBits
        {
            get
            {
                return stringDataSizeInBits;
            }
            // Like the binary size, this count decides how many bits of StringDataStream are
            // written or split off. A value of zero makes the writers skip the string data
            // entirely.
            set
            {
                stringDataSizeInBits = value;
            }
        }

        /// <summary>
        /// Gets the string data stream or null (if there is no string
        /// data or inside the binary stream), only allowed for R2004
        /// and earlier DWG files).
        /// </summary>
        /// <value>
        /// The string data stream or null (if there is no string data
        /// or inside the binary stream), only allowed for R2004
        /// and earlier DWG files).
        /// </value>
        public System.IO.Stream StringDataStream
        {
            get
            {
                return stringDataStream;
            }
            set
            {
                stringDataStream = value;
            }
        }

        /// <summary>
        /// Gets the object references.
        /// </summary>
        /// <value>
        /// The object references.
        /// </value>
        public IList<DxfObjectTypedReference> ObjectReferences
        {
            // The live list is returned, not a copy. Reading, CopyFrom and the writers all work on
            // this same list, and its order is the order the references are written in.
            get
            {
                return objectReferences;
            }
        }

        /// <summary>
        /// Gets the object type of this DxfObject.
        /// </summary>
        /// <value>
        /// The object type.
        /// </value>
        public override string ObjectType
        {
            get
            {
                // Proxy objects use this fixed type name whatever their original class is. The
                // real class is kept separately in OriginalCustomObjectClass.
                return "ACAD_PROXY_OBJECT";
            }
        }

        /// <summary>
        /// The AcDbClass string for proxy objects.
        /// </summary>
        public override string AcClass
        {
            get
            {
                return "AcDbProxyObject";
            }
        }

        /// <inheritdoc />
        public override void Accept(IObjectVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <inheritdoc />
        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            // Looking up an existing clone first means an object reached twice in one graph copy,
            // for example through a cycle, yields one clone. The clone is registered before
            // CopyFrom runs, so any reference that leads back to this object while copying finds
            // the registered clone instead of starting another copy.
            DxfProxyObject clone = (DxfProxyObject)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new DxfProxyObject();
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }

        /// <inheritdoc />
        public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
        {
            base.CopyFrom(from, cloneContext);
            // The cast throws if from is not a DxfProxyObject, so this method only copies between
            // proxy objects.
            DxfProxyObject proxyFrom = (DxfProxyObject)from;
            if (proxyFrom.originalCustomObjectClass == null)
            {
                originalCustomObjectClass = null;
            }
            else
            {
                // The class is resolved through the clone context rather than copied by reference,
                // so the clone points at the matching class entry of the target model.
                originalCustomObjectClass = CloneResolver.ResolveClass(cloneContext, proxyFrom.originalCustomObjectClass);
            }
            // The null-conditional keeps a missing graphics object missing; otherwise the graphics
            // are cloned in the same context as the object.
            proxyGraphics = (ProxyGraphics)proxyFrom.proxyGraphics?.Clone(cloneContext);
            version = proxyFrom.version;
            maintenanceVersion = proxyFrom.maintenanceVersion;
            originalCustomObjectDataFormatIsDxf = proxyFrom.originalCustomObjectDataFormatIsDxf;
            binaryDataSizeInBits = proxyFrom.binaryDataSizeInBits;
            if (proxyFrom.binaryDataStream == null)
            {
                binaryDataStream = null;
            }
            else
            {
                // The source position is saved, reset to 0 for the copy and restored afterwards.
                // This way the whole content is copied whatever the current position is, and the
                // source stream's state is left as it was.
                long position = proxyFrom.binaryDataStream.Position;
                proxyFrom.binaryDataStream.Position = 0;
                binaryDataStream = new PagedMemoryStream(proxyFrom.binaryDataStream, (int)proxyFrom.binaryDataStream.Length);
                proxyFrom.binaryDataStream.Position = position;
            }
            stringDataSizeInBits = proxyFrom.stringDataSizeInBits;
            if (proxyFrom.stringDataStream == null)
            {
                stringDataStream = null;
            }
            else
            {
                long position = proxyFrom.stringDataStream.Position;
                proxyFrom.stringDataStream.Position = 0;
                stringDataStream = new PagedMemoryStream(proxyFrom.stringDataStream, (int)proxyFrom.stringDataStream.Length);
                proxyFrom.stringDataStream.Position = position;
            }
            // The list is cleared first so a target that already had references holds only the
            // copied ones afterwards, in the same order as the source.
            objectReferences.Clear();
            foreach (DxfObjectTypedReference objectReferenceFrom in proxyFrom.objectReferences)
            {
                // Empty references stay as DxfObjectTypedReference with DxfObjectReference.Null.
                // Any other reference is mapped through CloneReference, so the clone points into
                // the cloned graph while keeping the original reference type.
                if (objectReferenceFrom.ObjectReference.Value == null)
                    objectReferences.Add(new DxfObjectTypedReference(objectReferenceFrom.ReferenceType, DxfObjectReference.Null));
                else
                    objectReferences.Add(new DxfObjectTypedReference(objectReferenceFrom.ReferenceType, cloneContext.CloneReference((DxfHandledObject)objectReferenceFrom.ObjectReference.Value).Reference));
            }
        }

        internal override HandledObjectBuilder CreateBuilder(FileFormat fileFormat)
        {
            // The same builder type is returned for every file format, which is why
            // ReadProxyGraphics and ReadDxfFields can cast their builder to ProxyObjectBuilder.
            return new ProxyObjectBuilder(this);
        }

        /// <summary>
        /// Reads the proxy header in the order WriteReferences writes it, and then the payload. For
        /// files after Dxf14 the fields are: class number, an application-name string (after Dxf15
        /// only), the version pair, the format bit and, when that bit is set, two more 32-bit
        /// values. Dxf14 and earlier have only two 32-bit values.
        /// </summary>
        internal override void ReadDwgFields(DwgEntityReader dwgReader, HandledObjectBuilder builder)
        {
            base.ReadDwgFields(dwgReader, builder);
            DwgBitReader dwgSectionReader = dwgReader.CurrentStream;
            int classNumber;
            if (dwgReader.Context.Version > DxfVersion.Dxf14)
            {
                // The class ID defines the type of the proxy object, and the custom class
                //responsible for the proxy object should have an identical class ID.
                classNumber = dwgSectionReader.ReadInt32();
                // The string is read only to move past it and is then discarded. WriteReferences
                // writes a placeholder string in this slot.
                if (dwgReader.Context.Version > DxfVersion.Dxf15)
                {
                    // Application name.
                    dwgSectionReader.ReadTextString();
                }
                // Files after Dxf27 store the version as a 16-bit value and the maintenance
                // version as its own 32-bit value. Older files pack both into one 32-bit value,
                // with the version in the low 16 bits and the maintenance version in the high 16
                // bits. For example, 0x00020019 gives version 0x19 and maintenance 2. This check
                // uses FileVersion, while the surrounding checks use Context.Version.
                if (dwgReader.FileVersion > DxfVersion.Dxf27)
                {
                    version = (DwgVersion)dwgSectionReader.ReadInt16();
                    maintenanceVersion = dwgSectionReader.ReadInt32();
                }
                else
                {
                    int versions = dwgSectionReader.ReadInt32();
                    version = (DwgVersion)(short)versions;
                    maintenanceVersion = (short)(versions >> 16);
                }
                originalCustomObjectDataFormatIsDxf = dwgSectionReader.ReadBit();
                // With DXF-format data, two 32-bit values follow. WriteReferences writes the item
                // class id and the class number there, and this reader discards both.
                if (originalCustomObjectDataFormatIsDxf)
                {
                    dwgSectionReader.ReadInt32();
                    dwgSectionReader.ReadInt32();
                }
            }
            else
            {
                // For Dxf14 and earlier, the first 32-bit value is taken as the class number and
                // the second is discarded.
                classNumber = dwgSectionReader.ReadInt32();
                dwgSectionReader.ReadInt32();
            }
            // The class number is narrowed to short before the lookup in the model's class table.
            originalCustomObjectClass =
                dwgReader.Context.Model.Classes.GetClassWithClassNumber((short)classNumber);
            ReadObjectData(dwgReader, builder, dwgSectionReader);
        }

        /// <summary>
        /// The section reader must be a CompositeSectionStream, or the cast throws. Its Primary
        /// part holds the binary data, its Secondary part holds the string data when that is a
        /// separate stream, and its Tertiary part holds the handle references, which are read to
        /// the end of their stream.
        /// </summary>
        internal void ReadObjectData(DwgEntityReader dwgReader, HandledObjectBuilder builder,
                                     DwgBitReader dwgSectionReader)
        {
            CompositeSectionStream sectionStream = (CompositeSectionStream)dwgSectionReader;
            binaryDataStream = new PagedMemoryStream(BufferSize, BufferSize);
            // ReadUInt32From fills the new paged stream and returns the bit count, which becomes
            // binaryDataSizeInBits. The writers later use this count to know how much of the
            // stream is real data.
            binaryDataSizeInBits = sectionStream.Primary.ReadUInt32From((PagedMemoryStream)binaryDataStream);
            DwgPrimitiveReader.CreateReader(dwgReader.Context.Version, binaryDataStream);
            // Only when the string part is a separate stream is it copied into its own stream with
            // its own bit count. Otherwise the strings either stay inside the binary data or are
            // split out of it by SwitchToStringStream.
            if (sectionStream.Secondary != sectionStream.Primary)
            {
                stringDataStream = new PagedMemoryStream(BufferSize, BufferSize);
                stringDataSizeInBits = sectionStream.Secondary.ReadUInt32From((PagedMemoryStream)stringDataStream);
            }
            else
                SwitchToStringStream(dwgReader.Context.Version);

            // Now read object pointers in object data reader
            while (sectionStream.Tertiary.BaseStream.Position < sectionStream.Tertiary.BaseStream.Length)
            {
                ReferenceType referenceType;
                ulong readHandle = sectionStream.Tertiary.ReadHandleReference(0, true, out referenceType);
                DxfObjectTypedReference reference = new DxfObjectTypedReference(referenceType);
                objectReferences.Add(reference);
                builder.Children.Add(reference.CreateResolver(readHandle));
            }
        }

        private void SwitchToStringStream(DxfVersion version)
        {
            // This applies only to binary-format data whose object version is AC1021 or later,
            // read from a file after Dxf14 and before Dxf21. The string data then sits in the
            // binary stream, starting at binaryDataSizeInBits - stringDataSizeInBits.
            if (!originalCustomObjectDataFormatIsDxf && this.version >= DwgVersion.AC1021 &&
                version > DxfVersion.Dxf14 && version < DxfVersion.Dxf21)
            {
                // Reaching this point with a string stream already present is treated as an error:
                // the string data would come from two places.
                if (stringDataStream != null)
                {
                    throw new Exception("String stream already exists, indicating " +
                       "that this object has a size for the string data (meaning we need to go to the string stream), even though " +
                       "there already is a string stream.");
                }
                // With a string size of zero, no string stream is created and the strings stay
                // where they are in the binary data.
                if (stringDataSizeInBits > 0)
                {
                    stringDataStream = new PagedMemoryStream(BufferSize, BufferSize);
                    UnicodeTextReader stringReader = new UnicodeTextReader(null, binaryDataStream);
                    // The string data is the last stringDataSizeInBits bits of the binary data.
                    // For example, a binary size of 1000 bits and a string size of 200 bits start
                    // the string reader at bit 800. WriteDxfStringData produces this layout by
                    // appending the strings to the binary bits.
                    stringReader.AdvancePosition(binaryDataSizeInBits - stringDataSizeInBits);
                    stringReader.ReadUInt32From((PagedMemoryStream)stringDataStream);
                }
            }
        }

        /// <summary>
        /// Reads the proxy graphics block of a DWG object. ToStreamSize rejects a negative size or
        /// one above int.MaxValue before anything is allocated. The bytes are copied from the
        /// current stream and parsed. The parsed data is kept on the builder, which must be a
        /// ProxyObjectBuilder, so that references inside the graphics are resolved together with
        /// the rest of the file.
        /// </summary>
        internal void ReadProxyGraphics(DwgEntityReader dwgReader, ObjectBuilder builder, long size)
        {
            int streamSize = ToStreamSize(size);
            PagedMemoryStream proxyGraphicsStream = new PagedMemoryStream(streamSize,
                System.Math.Min(streamSize, 65536));
            dwgReader.CurrentStream.ReadBytes(streamSize, proxyGraphicsStream);
            proxyGraphics = new ProxyGraphics();
            ((ProxyObjectBuilder)builder).ProxyGraphicsData =
                proxyGraphics.ReadData(proxyGraphicsStream, dwgReader.Context);
        }

        /// <summary>
        /// Writes the same header layout that ReadDwgFields reads, then the payload, then one
        /// handle per stored reference in list order. A missing class is written as 0 for every
        /// class field.
        /// </summary>
        internal override void WriteReferences(DwgEntityWriter fileWriter, bool noSetItemClassValue)
        {
            base.WriteReferences(fileWriter, noSetItemClassValue);
            DwgBitWriter dwgSectionWriter = fileWriter.RecordWriter;
            if (fileWriter.Version > DxfVersion.Dxf14)
            {
                dwgSectionWriter.WriteBitLong(originalCustomObjectClass == null ? 0 : originalCustomObjectClass.ClassNumber);
                if (fileWriter.Version > DxfVersion.Dxf15)
                {
                    // The reader skips this string, so its content does not matter when this class
                    // reads the file back.
                    dwgSectionWriter.WriteString("dummy string" + (originalCustomObjectClass == null ? string.Empty : originalCustomObjectClass.CPlusPlusClassName));
                }
                if (fileWriter.Version > DxfVersion.Dxf27)
                {
                    dwgSectionWriter.WriteBitShort((short)version);
                    dwgSectionWriter.WriteBitLong(maintenanceVersion);
                }
                else
                    dwgSectionWriter.WriteBitLong((short)version | (maintenanceVersion << 16));
                dwgSectionWriter.WriteBit(originalCustomObjectDataFormatIsDxf);
                // These two values are written only when the format bit is set, matching the two
                // values ReadDwgFields skips.
                if (originalCustomObjectDataFormatIsDxf)
                {
                    dwgSectionWriter.WriteBitLong(originalCustomObjectClass == null ? 0 : originalCustomObjectClass.ItemClassId);
                    dwgSectionWriter.WriteBitLong(originalCustomObjectClass == null ? 0 : originalCustomObjectClass.ClassNumber);
                }
            }
            else
            {
                dwgSectionWriter.WriteBitLong(originalCustomObjectClass == null ? 0 : originalCustomObjectClass.ItemClassId);
                dwgSectionWriter.WriteBitLong(originalCustomObjectClass == null ? 0 : originalCustomObjectClass.ClassNumber);
            }
            // When there is no binary stream, an empty MemoryStream stands in for it, so the
            // reader set-up below still works.
            DwgBitReader binaryStreamReader = DwgPrimitiveReader.CreateReader(fileWriter.Version, binaryDataStream ?? new MemoryStream());
            binaryStreamReader.SetPosition(0);
            DwgBitReader stringStreamReader = null;
            if (stringDataStream != null)
            {
                stringStreamReader = DwgPrimitiveReader.CreateReader(fileWriter.Version, stringDataStream);
                stringStreamReader.SetPosition(0);
            }
            // DXF-format data is decoded into tags and re-encoded into the target record only when
            // StringDataFitsVersion agrees with the target version. Otherwise the stored bits are
            // copied unchanged.
            if (originalCustomObjectDataFormatIsDxf && StringDataFitsVersion(fileWriter.Version))
            {
                DxfProxyEntity.ProxyEntityReader proxyReader = new DxfProxyEntity.ProxyEntityReader(version,
                    binaryDataSizeInBits, binaryStreamReader, stringDataSizeInBits, stringStreamReader, objectReferences);
                DxfProxyEntity.ProxyEntityWriter proxyWriter = new DxfProxyEntity.ProxyEntityWriter(fileWriter.RecordWriter);
                while (!proxyReader.IsAtEnd)
                {
                    proxyWriter.Write(proxyReader.ReadNext());
                }
            }
            else
            {
                WriteBinaryData(fileWriter.RecordWriter, binaryDataStream, binaryDataSizeInBits);
                // After Dxf18, string data goes to the separate data writer of the record writer,
                // which must then be a Dwg2007Writer or the cast throws. Dxf18 and earlier append
                // the strings to the same record through WriteStringData.
                if (fileWriter.Version > DxfVersion.Dxf18)
                {
                    if (stringStreamReader != null && stringDataSizeInBits > 0)
                    {
                        Dwg2007Writer stringStreamWriter = (Dwg2007Writer)fileWriter.RecordWriter;
                        WriteBinaryData(stringStreamWriter.DataWriter, stringDataStream, stringDataSizeInBits);
                    }
                }
                else
                {
                    WriteStringData(fileWriter.RecordWriter);
                }

            }
            // References are written in list order with their stored types. This is the same order
            // in which ReadObjectData collected them from the handle stream.
            foreach (DxfObjectTypedReference objectReference in objectReferences)
            {
                dwgSectionWriter.WriteHandleReference(objectReference.ReferenceType, (DxfHandledObject)objectReference.ObjectReference.Value);
            }
        }

        /// <summary>
        /// Copies sizeBinaryDataInBits bits from the source stream to the bit writer: first the
        /// whole bytes, then the remaining bits one at a time, most significant bit first. For
        /// example, 21 bits give 2 whole bytes plus the top 5 bits of the third byte.
        /// </summary>
        private void WriteBinaryData(DwgBitWriter dwgWriter, Stream srcBinaryStream, long sizeBinaryDataInBits)
        {
            int numBytes = (int)(sizeBinaryDataInBits >> 3);
            int restBits = (int)sizeBinaryDataInBits & 7;
            PagedMemoryStream pagedBinaryStream = srcBinaryStream as PagedMemoryStream;
            // For paged streams the pages are written from the first page on, stopping once
            // numBytes bytes have gone out, so the stream position plays no part here.
            if (pagedBinaryStream != null)
            {
                int remainingNumBytes = numBytes;
                foreach (byte[] page in pagedBinaryStream.Pages)
                {
                    int length = System.Math.Min(page.Length, remainingNumBytes);
                    if (length > 0)
                        dwgWriter.WriteBytes(page, 0, length);
                    remainingNumBytes -= length;
                    if (remainingNumBytes <= 0)
                        break;
                }
            }
            else
            {
                MemoryStream memoryStream = srcBinaryStream as MemoryStream;
                if (memoryStream != null)
                {
                    // For a MemoryStream the underlying buffer is written from offset 0, again
                    // ignoring the current position.
                    dwgWriter.WriteBytes(memoryStream.GetBuffer(), 0, numBytes);
                }
                else
                {
                    // Any other stream is read from its current position in 1024-byte chunks,
                    // followed by one shorter chunk for the remainder. For example, 2500 bytes are
                    // sent as two full chunks and then 452 bytes.
                    byte[] buffer = new byte[1024];
                    int numReads = numBytes / buffer.Length;
                    for (int iRead = 0; iRead < numReads; ++iRead)
                    {
                        srcBinaryStream.Read(buffer, 0, buffer.Length);
                        dwgWriter.WriteBytes(buffer, 0, buffer.Length);
                    }

                    int restNumBytes = numBytes % buffer.Length;
                    if (restNumBytes > 0)
                    {
                        srcBinaryStream.Read(buffer, 0, restNumBytes);
                        dwgWriter.WriteBytes(buffer, 0, restNumBytes);
                    }
                }
            }
            if (restBits != 0)
            {
                // The trailing partial byte is read by seeking to byte numBytes, so the stream
                // must support seeking. The position is set back to 0 afterwards.
                srcBinaryStream.Position = numBytes;
                int val = srcBinaryStream.ReadByte();
                for (; restBits > 0; --restBits)
                {
                    dwgWriter.WriteBit((val & 128) != 0);
                    val = val << 1;
                }
                srcBinaryStream.Position = 0;
            }
        }

        /// <summary>
        /// Writes the string data for Dxf18 and earlier records, followed by its size and a flag
        /// bit. With no string data, only a false bit is written.
        /// </summary>
        private void WriteStringData(DwgBitWriter dwgWriter)
        {
            if (stringDataSizeInBits > 0)
            {
                WriteBinaryData(dwgWriter, stringDataStream, stringDataSizeInBits);
                // The bit count goes after the data as a 15-bit low word. Larger counts first
                // write the higher part as an extra raw short and set the top bit of the low word.
                // For example, 100 bits write just 100. 40000 bits write 1, then 7232 with the top
                // bit set.
                ushort startDataForNextByte = (ushort)(stringDataSizeInBits & 32767);
                if (stringDataSizeInBits > 32767)
                {
                    dwgWriter.WriteRawShort((short)(stringDataSizeInBits >> 15));
                    startDataForNextByte |= 32768;
                }
                dwgWriter.WriteRawShort((short)startDataForNextByte);
                dwgWriter.WriteBit(true);
            }
            else
            {
                dwgWriter.WriteBit(false);
            }
        }

        /// <summary>
        /// Writes a presence bit and, when graphics exist, their serialized size and bytes. The
        /// size is a raw 32-bit value before Dxf24 and a bit-coded 64-bit value from Dxf24 on.
        /// </summary>
        internal void WriteProxyGraphics(DwgEntityWriter fileWriter)
        {
            DwgBitWriter dwgSectionWriter = fileWriter.RecordWriter;
            dwgSectionWriter.WriteBit(proxyGraphics != null);
            if (proxyGraphics != null)
            {
                PagedMemoryStream proxyGraphicsStream = new PagedMemoryStream(4096, 4096);
                proxyGraphics.WriteData(proxyGraphicsStream, fileWriter.Model);
                if (fileWriter.Version < DxfVersion.Dxf24)
                    dwgSectionWriter.WriteRawInt32((int)proxyGraphicsStream.Length);
                else
                    dwgSectionWriter.WriteBitLongLong(proxyGraphicsStream.Length);
                // WriteData leaves the temporary stream positioned at its end, so it is rewound
                // before its pages are copied out.
                proxyGraphicsStream.Position = 0;
                DwgWriterBase.WritePagedStream(proxyGraphicsStream, dwgSectionWriter);
            }
        }

        /// <summary>
        /// Reads group codes up to the next code 0, which starts the next object. Code 100 markers
        /// decide how the tokens that follow are read. A filer-type block fills the header fields,
        /// the data streams and the graphics. Any other marker is read as embedded DXF data only if
        /// the format flag is already set, which comes from code 70 inside an earlier filer-type
        /// block.
        /// </summary>
        internal override void ReadDxfFields(DxfReader dxfSectionReader, HandledObjectBuilder builder)
        {
            base.ReadDxfFields(dxfSectionReader, builder);

            ObjectBuilder proxyObjectBuilder = (ObjectBuilder)builder;
            DwgBitReader binaryDataReader = null;
            DwgBitReader stringDataReader = null;
            System.IO.Stream stream = null;
            long size = 0;
            PagedMemoryStream stream1 = null;

            while (dxfSectionReader.CurrentToken.GroupCode != 0)
            {
                if (dxfSectionReader.CurrentToken.GroupCode == 100)
                {
                    if ((string)dxfSectionReader.CurrentToken.Value == "AcDbDwgFilerType")
                        ReadProxyGraphicsFromDxf(dxfSectionReader, proxyObjectBuilder, ref binaryDataReader, ref stringDataReader, ref size, ref stream1, ref stream);
                    else if (originalCustomObjectDataFormatIsDxf)
                        ReadEmbeddedDxf(dxfSectionReader, builder);
                    else
                        dxfSectionReader.AdvanceToken();
                }
                else
                    dxfSectionReader.AdvanceToken();
            }

            // The string data is split off only after all tokens are read, because it needs both
            // bit sizes and the complete binary stream.
            SwitchToStringStream(dxfSectionReader.Builder.Version);

            // The graphics are parsed once, at the end, after every 310 chunk has been appended to
            // the graphics stream.
            if (stream1 != null)
            {
                proxyGraphics = new ProxyGraphics();
                ((ProxyObjectBuilder)proxyObjectBuilder).ProxyGraphicsData = proxyGraphics.ReadData(
                     stream1, dxfSectionReader.Builder);
            }
        }

        /// <summary>
        /// Reads one block that starts with a marker string and ends when the same string is
        /// matched again. Both data streams are reset to null at the start so the block's size
        /// codes build them anew. Readers over whichever streams were built are then handed back,
        /// positioned at 0.
        /// </summary>
        private void ReadProxyGraphicsFromDxf(DxfReader dxfReader, ObjectBuilder builder,
            ref DwgBitReader binaryDataReader, ref DwgBitReader stringDataReader, ref long size,
            ref PagedMemoryStream stream1, ref System.IO.Stream stream)
        {
            string firstClass = (string)dxfReader.CurrentToken.Value;
            dxfReader.AdvanceToken();
            binaryDataStream = null;
            stringDataStream = null;
            // Tokens that ReadDxfPostObjectTableKeyword does not handle are skipped one at a time,
            // so an unknown code cannot stop the loop from moving forward.
            while (!dxfReader.TryMatchString(firstClass))
            {
                if (!ReadDxfPostObjectTableKeyword(dxfReader, builder, ref size, ref stream1, ref stream))
                {
                    // Unknown readType - just read to the next.
                    dxfReader.AdvanceToken();
                }
            }

            if (binaryDataStream != null)
            {
                binaryDataStream.Position = 0;
                binaryDataReader = DwgPrimitiveReader.CreateReader(dxfReader.Builder.Version, binaryDataStream);
            }
            if (stringDataStream != null)
            {
                stringDataStream.Position = 0;
                stringDataReader = DwgPrimitiveReader.CreateReader(dxfReader.Builder.Version, stringDataStream);
            }
        }

        /// <summary>
        /// Handles one token of a filer-type block and moves past it, returning true. For codes it
        /// does not list, it returns whatever TryReadCommonGroup returns. Each size code also
        /// selects the target stream for the 310 data chunks that follow it, so chunks must come
        /// after their size code.
        /// </summary>
        private bool ReadDxfPostObjectTableKeyword(DxfReader dxfReader, ObjectBuilder builder,
            ref long size, ref PagedMemoryStream stream1, ref System.IO.Stream stream)
        {
            switch (dxfReader.CurrentToken.GroupCode)
            {
                case 91:
                    int originalClassNumber = (int)dxfReader.CurrentToken.Value;
                    originalCustomObjectClass = dxfReader.Model.Classes.GetClassWithClassNumber((short)originalClassNumber);
                    break;
                case 1:
                    string className = (string)dxfReader.CurrentToken.Value;
                    // Both code 91 (class number) and code 1 (C++ class name) set the class, and
                    // whichever comes later in the block wins.
                    originalCustomObjectClass = dxfReader.Model.Classes.GetClassWithCPlusPlusName(className);
                    break;
                case 160:
                    // Codes 160 and 92 give the graphics size as a 64-bit and a 32-bit value. The
                    // graphics stream is created on first use, otherwise resized, and becomes the
                    // target for the chunks that follow.
                    size = ToStreamSize((long)dxfReader.CurrentToken.Value);
                    if (stream1 == null)
                        stream1 = new PagedMemoryStream((int)size, System.Math.Min((int)size, 65536));
                    else
                        stream1.SetLength(size);
                    stream = stream1;
                    break;
                case 161:
                    // Codes 161 and 93 give the binary size in bits, and the stream gets the byte
                    // count rounded up; for example, 21 bits need 3 bytes. With a size of 0 no
                    // stream is created, so a following 310 chunk with no stream set throws.
                    binaryDataSizeInBits = (long)dxfReader.CurrentToken.Value;
                    if (binaryDataSizeInBits != 0)
                    {
                        int numBytes = ByteCountForBits(binaryDataSizeInBits);
                        if (binaryDataStream == null)
                            binaryDataStream = new PagedMemoryStream(numBytes, System.Math.Min(numBytes, 65536));
                        else
                            binaryDataStream.SetLength(numBytes);
                    }
                    stream = binaryDataStream;
                    break;
                case 92:
                    size = ToStreamSize((int)dxfReader.CurrentToken.Value);
                    if (stream1 == null)
                        stream1 = new PagedMemoryStream((int)size, System.Math.Min((int)size, 65536));
                    else
                        stream1.SetLength(size);
                    stream = stream1;
                    break;
                case 162:
                    // Codes 162 and 96 give the string size in bits and select the string stream,
                    // in the same way as the binary size codes.
                    stringDataSizeInBits = (uint)(long)dxfReader.CurrentToken.Value;
                    if (stringDataSizeInBits != 0)
                    {
                        int numBytes = ByteCountForBits(stringDataSizeInBits);
                        if (stringDataStream == null)
                            stringDataStream = new PagedMemoryStream(numBytes, System.Math.Min(numBytes, 65536));
                        else
                            stringDataStream.SetLength(numBytes);
                    }
                    stream = stringDataStream;
                    break;
                case 93:
                    binaryDataSizeInBits = (int)dxfReader.CurrentToken.Value;
                    if (binaryDataSizeInBits != 0)
                    {
                        int numBytes = ByteCountForBits(binaryDataSizeInBits);
                        if (binaryDataStream == null)
                            binaryDataStream = new PagedMemoryStream(numBytes, System.Math.Min(numBytes, 65536));
                        else
                            binaryDataStream.SetLength(numBytes);
                    }
                    stream = binaryDataStream;
                    break;
                case 96:
                    stringDataSizeInBits = (uint)(int)dxfReader.CurrentToken.Value;
                    if (stringDataSizeInBits != 0)
                    {
                        int numBytes = ByteCountForBits(stringDataSizeInBits);
                        if (stringDataStream == null)
                            stringDataStream = new PagedMemoryStream(numBytes, System.Math.Min(numBytes, 65536));
                        else
                            stringDataStream.SetLength(numBytes);
                    }
                    stream = stringDataStream;
                    break;
                case 310:
                    {
                        if (stream == null)
                            throw new Exception("Proxy object stream was not set!");
                        // Chunks are appended at the target stream's current position, so
                        // consecutive chunks join into one buffer.
                        byte[] chunk = (byte[])dxfReader.CurrentToken.Value;
                        stream.Write(chunk, 0, chunk.Length);
                        break;
                    }
                case 311:
                    {
                        if (stream == null)
                            throw new Exception("Proxy object stream was not set!");
                        // Code 311 chunks are accepted only while the string stream is the
                        // selected target.
                        if (stream != stringDataStream)
                            throw new Exception("Bad DXF file, string data not for string data stream.");
                        byte[] chunk = (byte[])dxfReader.CurrentToken.Value;
                        stream.Write(chunk, 0, chunk.Length);
                        break;
                    }
                case 330:
                    ReadReference(dxfReader, builder, ReferenceType.SoftPointerReference);
                    break;
                case 340:
                    ReadReference(dxfReader, builder, ReferenceType.HardPointerReference);
                    break;
                case 350:
                    ReadReference(dxfReader, builder, ReferenceType.SoftOwnershipReference);
                    break;
                case 360:
                    ReadReference(dxfReader, builder, ReferenceType.HardOwnershipReference);
                    break;
                case 71:
                    // Code 71 carries the version and code 97 the maintenance version. Code 95
                    // carries both packed into one value, unpacked the same way as in
                    // ReadDwgFields.
                    version = (DwgVersion)(short)dxfReader.CurrentToken.Value;
                    break;
                case 97:
                    maintenanceVersion = (int)dxfReader.CurrentToken.Value;
                    break;
                case 95:
                    int versions = (int)dxfReader.CurrentToken.Value;
                    version = (DwgVersion)(short)versions;
                    maintenanceVersion = (short)(versions >> 16);
                    break;
                case 70:
                    originalCustomObjectDataFormatIsDxf = (short)dxfReader.CurrentToken.Value != 0;
                    break;
                case 90:
                    // Codes 90 and 94 are read and their values discarded. Handling them here
                    // still advances the reader past them.
                    int originalVersion = (int)dxfReader.CurrentToken.Value;
                    break;
                case 94:
                    int acLayer = (int)dxfReader.CurrentToken.Value;
                    break;
                default:
                    return TryReadCommonGroup(dxfReader, builder);
            }
            dxfReader.AdvanceToken();
            return true;
        }

        /// <summary>
        /// Encodes the object's DXF tags into the binary and string streams in DWG form, so the
        /// data can later be written to either format. The object version is taken from the DXF
        /// file version. For AC1018 and earlier, strings share the binary writer; later versions
        /// get a separate Unicode string writer and stream. The text encoding comes from the
        /// drawing's code page.
        /// </summary>
        private void ReadEmbeddedDxf(DxfReader dxfReader, HandledObjectBuilder builder)
        {
            originalCustomObjectDataFormatIsDxf = true;
            DxfVersion originalFileVersion = dxfReader.Builder.Version;
            version = DwgUtilities.ToDwgVersion(originalFileVersion);
            if (binaryDataStream == null)
                binaryDataStream = new PagedMemoryStream(BufferSize, BufferSize);
            if ((short)version > (short)DwgVersion.AC1018 && stringDataStream == null)
                stringDataStream = new PagedMemoryStream(BufferSize, BufferSize);
            dxfReader.AdvanceToken();
            Encoding encoding = Encodings.GetEncoding((int)dxfReader.Model.Header.DrawingCodePage);
            DwgFilerBase binaryWriter = new LegacyDwgWriter(binaryDataStream, encoding, originalFileVersion, null);
            DwgFilerBase stringWriter;
            if ((short)version <= (short)DwgVersion.AC1018)
                stringWriter = binaryWriter;
            else
            {
                stringWriter = new UnicodeWriter(stringDataStream, encoding, originalFileVersion, null);
            }
            // Here the binary writer serves as both the main and the handle writer of the wrapper,
            // and the string writer as its string part.
            DxfProxyEntity.ProxyEntityWriter proxyWriter = new DxfProxyEntity.ProxyEntityWriter(new Dwg2007Writer(null, binaryWriter, stringWriter, binaryWriter));
            while (dxfReader.CurrentToken.GroupCode != 0)
            {
                GroupValueType readType = DxfGroupCodeTable.GetValueType(dxfReader.CurrentToken.GroupCode);
                switch (readType)
                {
                    // DXF spreads a point over three group codes, each 10 apart; for example, code
                    // 10 for X, 20 for Y and 30 for Z. Y and Z are read only if they come right
                    // after, in order. A missing coordinate stays 0.
                    case GroupValueType.Point3D:
                        {
                            int code = dxfReader.CurrentToken.GroupCode;
                            Point3D point = new Point3D((double)dxfReader.CurrentToken.Value, 0, 0);
                            dxfReader.AdvanceToken();
                            if (dxfReader.CurrentToken.GroupCode == code + 10)
                            {
                                point.Y = (double)dxfReader.CurrentToken.Value;
                                dxfReader.AdvanceToken();
                                if (dxfReader.CurrentToken.GroupCode == code + 20)
                                {
                                    point.Z = (double)dxfReader.CurrentToken.Value;
                                    dxfReader.AdvanceToken();
                                }
                            }
                            GroupValue pointValue = new GroupValue(code, point);
                            proxyWriter.Write(pointValue);
                            break;
                        }
                    case GroupValueType.HardPointer:
                    case GroupValueType.HardOwner:
                    case GroupValueType.SoftOwner:
                    case GroupValueType.SoftPointer:
                        // The handle is wrapped in a placeholder object that carries only the
                        // handle, so the writer can encode the reference before the real object
                        // exists. These references are not added to objectReferences.
                        ulong handle = (ulong)dxfReader.CurrentToken.Value;
                        DxfHandledObject referencedObject = new DxfHandledObject();
                        referencedObject.SetHandle(handle);
                        DxfObjectReference reference = new DxfObjectReference(referencedObject);
                        GroupValue referenceValue = new GroupValue(dxfReader.CurrentToken.GroupCode, reference);
                        proxyWriter.Write(referenceValue);
                        dxfReader.AdvanceToken();
                        break;
                    default:
                        proxyWriter.Write(dxfReader.CurrentToken);
                        dxfReader.AdvanceToken();
                        break;
                }
            }
            // The sizes count the bits written, taken before the last partial byte is flushed.
            binaryDataSizeInBits = binaryWriter.GetPositionInBits();
            binaryWriter.Flush();
            // A string size is recorded only when strings have their own writer. With a shared
            // writer, the strings are part of binaryDataSizeInBits.
            if (stringWriter != binaryWriter)
            {
                stringDataSizeInBits = (uint)stringWriter.GetPositionInBits();
                stringWriter.Flush();
            }
        }

        /// <summary>
        /// Rejects sizes that cannot be used as an int byte count: anything negative or above
        /// int.MaxValue throws.
        /// </summary>
        private static int ToStreamSize(long size)
        {
            if (size < 0 || size > int.MaxValue)
                throw new Exception("Invalid proxy object data size.");
            return (int)size;
        }

        /// <summary>
        /// Rounds a bit count up to whole bytes and then applies the same range check. For example,
        /// 0 gives 0, 8 gives 1 and 9 gives 2.
        /// </summary>
        private static int ByteCountForBits(long sizeInBits)
        {
            if (sizeInBits < 0)
                throw new Exception("Invalid proxy object data size.");
            return ToStreamSize((sizeInBits + 7) >> 3);
        }

        /// <summary>
        /// The token value is the referenced handle. The reference is created with no target, and
        /// its resolver in builder.Children attaches the target after loading, while the list keeps
        /// the order the codes appeared in.
        /// </summary>
        private void ReadReference(DxfReader dxfReader, HandledObjectBuilder builder, ReferenceType referenceType)
        {
            DxfObjectTypedReference reference = new DxfObjectTypedReference(referenceType);
            objectReferences.Add(reference);
            builder.Children.Add(reference.CreateResolver((ulong)dxfReader.CurrentToken.Value));
        }

        /// <summary>
        /// When the data is DXF-format and its version matches the target, the stored tags are
        /// written directly with no proxy fields. Otherwise the proxy fields come in a fixed order:
        /// subclass marker, class codes 90 and 91, version fields, graphics, then either the
        /// embedded tags or the raw data with references and a closing code 94.
        /// </summary>
        internal override void WriteDxfFields(DxfWriter fileWriter)
        {
            base.WriteDxfFields(fileWriter);

            if (OriginalCustomObjectIsKnown(true, fileWriter.Version))
                WriteEmbeddedDxfProxyEntity(fileWriter);
            else
            {
                fileWriter.WriteSubclassMarker(fileWriter.Version < DxfVersion.Dxf14 ? "DWGPROPERTIES" : this.AcClass);
                // The class ID defines the type of the proxy object, and the custom class
                // responsible for the proxy object should have an identical class ID.
                fileWriter.WriteValue(90, originalCustomObjectClass == null ? 499
                    : originalCustomObjectClass.ItemClassId);
                // Code 90 is already written at this point. A missing class throws here, because
                // code 91 needs the class number.
                if (originalCustomObjectClass == null)
                    throw new Exception("A class must be passed in, to pass on the class number and application name.");
                fileWriter.WriteValue(91, (int)originalCustomObjectClass.ClassNumber);
                // Version fields appear only after Dxf15, or in Dxf15 when the maintenance version
                // is above 2.
                if ((short)fileWriter.Version > (short)DxfVersion.Dxf15 || fileWriter.Version == DxfVersion.Dxf15
                    && fileWriter.Model.Header.AcadMaintenanceVersion > 2)
                {
                    // Codes 71 and 97 after Dxf27, otherwise the packed code 95. These mirror the
                    // codes ReadDxfPostObjectTableKeyword reads.
                    if ((short)fileWriter.Version > (short)DxfVersion.Dxf27)
                    {
                        fileWriter.WriteValue(71, (short)version);
                        fileWriter.WriteValue(97, maintenanceVersion);
                    }
                    else
                        fileWriter.WriteValue(95, (short)version | (maintenanceVersion << 16));
                    fileWriter.WriteBoolAsInt16(70, originalCustomObjectDataFormatIsDxf);
                }
                if (proxyGraphics != null)
                {
                    PagedMemoryStream proxyGraphicsStream = new PagedMemoryStream(4096, 4096);
                    proxyGraphics.WriteData(proxyGraphicsStream, fileWriter.Model);
                    proxyGraphicsStream.Position = 0;
                    // The graphics size uses code 92 or 160, depending on the version, and the
                    // bytes follow as 310 chunks.
                    WriteBinaryPair(fileWriter, 92, 160, proxyGraphicsStream.Length);
                    fileWriter.WriteBinaryStream(310, proxyGraphicsStream, (int)proxyGraphicsStream.Length);
                }
                if (originalCustomObjectDataFormatIsDxf)
                    WriteEmbeddedDxfProxyEntity(fileWriter);
                else
                {
                    PagedMemoryStream newBinaryStream;
                    // The binary data is copied into a fresh paged stream. Appending string bits
                    // in WriteDxfStringData then changes only the copy, not the object's own
                    // stream.
                    if (binaryDataStream != null)
                    {
                        PagedMemoryStream pagedBinaryStream =
                            binaryDataStream as PagedMemoryStream;
                        if (pagedBinaryStream == null)
                        {
                            newBinaryStream = new PagedMemoryStream((int)binaryDataStream.Length);
                            binaryDataStream.Position = 0;
                            newBinaryStream.Write(binaryDataStream, (int)binaryDataStream.Length);
                        }
                        else
                            newBinaryStream = pagedBinaryStream.Clone();
                    }
                    else
                        newBinaryStream = new PagedMemoryStream();
                    long binaryDataSizeInBits = this.binaryDataSizeInBits;
                    // From Dxf21 on, string data is written separately, with codes 96/162 and 311
                    // chunks, before the binary data. The byte count is rounded up; for example,
                    // 100 bits write 13 bytes. Older files keep strings of post-AC1018 objects
                    // inside the binary data, which makes the written binary size larger.
                    if ((short)fileWriter.Version >= (short)DxfVersion.Dxf21)
                    {
                        if (stringDataSizeInBits > 0)
                        {
                            WriteBinaryPair(fileWriter, 96, 162, stringDataSizeInBits);
                            stringDataStream.Position = 0;
                            fileWriter.WriteBinaryStream(311, stringDataStream, (int)(stringDataSizeInBits + 7) >> 3);
                        }
                    }
                    else if ((short)version > (short)DwgVersion.AC1018)
                    {
                        binaryDataSizeInBits = WriteDxfStringData(fileWriter, newBinaryStream, binaryDataSizeInBits);
                    }
                    // The local size is written here, which may include appended string bits, so
                    // the object's own binaryDataSizeInBits is left unchanged.
                    WriteBinaryPair(fileWriter, 93, 161, binaryDataSizeInBits);
                    newBinaryStream.Position = 0;
                    fileWriter.WriteBinaryStream(310, newBinaryStream, (int)(binaryDataSizeInBits + 7) >> 3);

                    if (objectReferences.Count > 0)
                    {
                        // Each reference type maps to the same code that
                        // ReadDxfPostObjectTableKeyword reads for it: 330, 340, 350 or 360.
                        foreach (DxfObjectTypedReference objectReference in objectReferences)
                        {
                            int code;
                            switch (objectReference.ReferenceType)
                            {
                                case ReferenceType.SoftPointerReference:
                                    code = 330;
                                    break;
                                case ReferenceType.HardPointerReference:
                                    code = 340;
                                    break;
                                case ReferenceType.SoftOwnershipReference:
                                    code = 350;
                                    break;
                                case ReferenceType.HardOwnershipReference:
                                    code = 360;
                                    break;
                                default:
                                    throw new Exception($"Unexpected {typeof(DxfObjectTypedReference)}.ReferenceType" +
                                        $" was encountered ({objectReference.ReferenceType}), which should never happen." +
                                        $" Please report this bug.");
                            }

                            fileWriter.WriteObjectReference(code, (DxfHandledObject)objectReference.ObjectReference.Value);
                        }
                    }
                    // Code 94 is always written as 0, and the reader discards this code.
                    fileWriter.WriteValue(94, 0);
                }
            }
        }

        /// <summary>
        /// Decodes the stored payload into DXF tags, using the object's version, both bit sizes and
        /// the reference list, and writes each tag as it comes. This lets DXF-format data be
        /// written out as ordinary DXF tags.
        /// </summary>
        private void WriteEmbeddedDxfProxyEntity(DxfWriter fileWriter)
        {
            DwgBitReader binaryReader = DwgPrimitiveReader.CreateReader(fileWriter.Version, binaryDataStream);
            binaryReader.SetPosition(0);
            DwgBitReader stringReader = null;
            if (stringDataStream != null)
            {
                stringReader = DwgPrimitiveReader.CreateReader(fileWriter.Version, stringDataStream);
                stringReader.SetPosition(0);
            }
            DxfProxyEntity.ProxyEntityReader proxyReader = new DxfProxyEntity.ProxyEntityReader(version,
                binaryDataSizeInBits, binaryReader, stringDataSizeInBits, stringReader, objectReferences);
            while (!proxyReader.IsAtEnd)
            {
                GroupValue tag = proxyReader.ReadNext();
                fileWriter.WriteTag(tag);
            }
        }

        /// <summary>
        /// Appends the string bits to the end of the binary bits, in a writer made for the object's
        /// own version, then writes a bit telling whether strings are present. It returns the
        /// combined size. For example, 800 binary bits plus 200 string bits return 1000, from which
        /// SwitchToStringStream finds the strings again at bit 800.
        /// </summary>
        private long WriteDxfStringData(DxfWriter fileWriter, PagedMemoryStream binaryStream, long binaryDataSizeInBits)
        {
            DwgWriterBase binaryWriter = (DwgWriterBase)DwgWriterBase.CreateBasicWriter(
                DwgUtilities.ToDxfVersion(version), binaryStream,
                Encodings.GetEncoding((int)fileWriter.Model.Header.DrawingCodePage));
            binaryWriter.SetPositionInBits(binaryDataSizeInBits);
            if (stringDataSizeInBits > 0)
            {
                stringDataStream.Position = 0;
                WriteBinaryData(binaryWriter, stringDataStream, stringDataSizeInBits);
                binaryWriter.ReserveBits(stringDataSizeInBits);
            }
            binaryWriter.WriteBit(stringDataSizeInBits != 0);
            binaryDataSizeInBits += stringDataSizeInBits;
            return binaryDataSizeInBits;
        }

        /// <summary>
        /// Sizes use the 64-bit group code after Dxf21 and the 32-bit code up to Dxf21; the 32-bit
        /// path narrows the value to int.
        /// </summary>
        private void WriteBinaryPair(DxfWriter fileWriter, int int32Code, int int64Code, long value)
        {
            if ((short)fileWriter.Version > (short)DxfVersion.Dxf21)
            {
                fileWriter.WriteValue(int64Code, value);
                return;
            }
            fileWriter.WriteValue(int32Code, (int)value);
        }

        internal override short GetClassTypeCode(DxfWriter2 writer)
        {
            // Every proxy object reports class type code 499, whatever its original class.
            return 499;
        }

        private bool StringDataIsEmpty
        {
            get
            {
                return stringDataSizeInBits == 0;
            }
        }

        private bool StringDataFitsVersion(DxfVersion fileVersion)
        {
            // This is true in two cases: a target after Dxf18 with no string data, or a target of
            // Dxf18 or earlier with string data. The other two combinations are false, and
            // WriteReferences then copies the raw bits instead.
            return fileVersion > DxfVersion.Dxf18 == StringDataIsEmpty;
        }

        /// <summary>
        /// Gets a value indicating whether the original custom object data can be written
        /// directly for the given file version.
        /// </summary>
        /// <value>
        /// <c>true</c> if the original custom object is known; otherwise, <c>false</c>.
        /// </value>
        private bool OriginalCustomObjectIsKnown(bool dataFormatIsDxf, DxfVersion fileVersion)
        {
            // Besides matching formats, the stored version must equal the target's DWG version. An
            // older stored version is also accepted when the target is AC1014 or earlier.
            DwgVersion fileDwgVersion = DwgUtilities.ToDwgVersion(fileVersion);
            return dataFormatIsDxf == originalCustomObjectDataFormatIsDxf &&
                (version == fileDwgVersion || version < fileDwgVersion && !(fileDwgVersion > DwgVersion.AC1014));
        }

        /// <summary>
        /// This is the initial size of the data streams created while reading. The paged streams
        /// take more data as it is written.
        /// </summary>
        internal const int BufferSize = 1024;

        private DxfClass originalCustomObjectClass;
        private ProxyGraphics proxyGraphics;
        private DwgVersion version;
        private int maintenanceVersion;
        private bool originalCustomObjectDataFormatIsDxf;
        private long binaryDataSizeInBits;
        private System.IO.Stream binaryDataStream;
        private uint stringDataSizeInBits;
        private System.IO.Stream stringDataStream;
        /// <summary>
        /// The list is created once and never replaced. Readers and CopyFrom add to it, and
        /// CopyFrom clears it first.
        /// </summary>
        private List<DxfObjectTypedReference> objectReferences = new List<DxfObjectTypedReference>();

        /// <summary>
        /// Carries parsed proxy graphics from reading until reference resolution, since handles
        /// inside the graphics can only be resolved once all objects exist.
        /// </summary>
        internal class ProxyObjectBuilder : ObjectBuilder
        {
            private ProxyGraphics.ProxyGraphicsData graphicsData;

            public ProxyObjectBuilder(DxfObject obj) : base(obj)
            {
            }

            public ProxyGraphics.ProxyGraphicsData ProxyGraphicsData
            {
                get
                {
                    return graphicsData;
                }
                set
                {
                    graphicsData = value;
                }
            }

            /// <summary>
            /// The object's own references are resolved first, then the references inside the
            /// graphics. Objects without graphics skip the second step.
            /// </summary>
            public override void ResolveReferences(DxfReaderBase reader)
            {
                base.ResolveReferences(reader);
                if (graphicsData != null)
                {
                    graphicsData.ResolveReferences(reader);
                }
            }
        }
    }
}
