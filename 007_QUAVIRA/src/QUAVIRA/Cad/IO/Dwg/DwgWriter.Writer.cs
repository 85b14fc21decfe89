/*
 * Three writers turn a DxfModel into sections on a seekable output stream. They differ in preview
 * image format, section order and number of header records. Each first renders every section into
 * its own MemoryStream, then works out absolute offsets by adding lengths to a fixed start equal
 * to the file header size from GetObjectMapLocation. The entities start offset goes to the section
 * locator writer, and the slice list is built and handed to the object map writer. Only then is
 * the header written with one location record per section, a CRC and the sentinel, followed by the
 * slice data in list order. The call order in each WriteFile is fixed, because each step reads
 * lengths or objects set by earlier steps.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO.Dwg
{
   /// <summary>
   /// Five-record layout with a PNG preview: after the fixed header come header, preview, classes,
   /// measurement units, entities, section locator and object map, and both the slice offsets and
   /// the header records are derived from that order.
   /// </summary>
   internal class DwgWriterPng
   {
      private DxfWriter2 context;
      private DxfModel model;
      private DxfVersion version;
      private System.IO.Stream output;
      private System.Text.Encoding encoding;
      private System.IO.MemoryStream headerStream;
      /// <summary>
      /// Each ObjectRecord holds an optional type number, a start offset in the output and the
      /// stream that fills it; the type numbers used match the header record indices (0 header, 1
      /// classes, 2 section locator, 4 measurement units).
      /// </summary>
      private ObjectRecord headerSlice;
      private System.IO.MemoryStream classesStream;
      private ObjectRecord classesSlice;
      private System.IO.MemoryStream measurementUnitsStream;
      private ObjectRecord measurementUnitsSlice;
      /// <summary>
      /// Kept after rendering so WriteSlices can hand it the preview's absolute output position
      /// before the preview bytes are copied.
      /// </summary>
      private ThumbnailWriter previewWriter;
      private System.IO.MemoryStream previewStream;
      private ObjectRecord previewSlice;
      private System.IO.MemoryStream entitiesStream;
      private ObjectRecord entitiesSlice;
      private System.IO.MemoryStream sectionLocatorStream;
      private ObjectRecord sectionLocatorSlice;
      private System.IO.MemoryStream objectMapStream;
      private ObjectRecord objectMapSlice;
      /// <summary>
      /// Replaced by the entity writer's PendingRecords list and read by the section locator
      /// writer.
      /// </summary>
      private List<HandleOffset> handleOffsets = new List<HandleOffset>();
      /// <summary>
      /// Slices in the exact order their bytes go to the output; the object map writer also
      /// receives this list, so order and offsets must be settled before CreateObjectMapStream
      /// runs.
      /// </summary>
      private List<ObjectRecord> slices = new List<ObjectRecord>();
      /// <summary>
      /// Number of section records in the file header; it also sets where section data begins, so
      /// it must equal the number of Write calls in WriteFileHeader.
      /// </summary>
      private int sliceCount = 5;

      /// <summary>
      /// The output must be seekable and writable or an ArgumentException is thrown; the encoding
      /// from the drawing code page is used by the measurement units stream and the header writer.
      /// </summary>
      public DwgWriterPng(DxfWriter2 writer, System.IO.Stream stream)
      {
         if (!stream.CanSeek || !stream.CanWrite)
            throw new ArgumentException(StringLookup.GetString(90767));
         context = writer;
         model = writer.Model;
         output = stream;
         version = model.Header.AcadVersion;
         encoding = Encodings.GetEncoding((int)model.Header.DrawingCodePage);
      }

      public static void Save(DxfWriter2 writer, System.IO.Stream stream)
      {
         DwgWriterPng pngWriter = new DwgWriterPng(writer, stream);
         pngWriter.WriteFile();
      }

      /// <summary>
      /// Everything is built in memory first because the header at the very start of the file needs
      /// each section's final offset and length.
      /// </summary>
      public void WriteFile()
      {
         CreateHeaderStream();
         CreateClassesStream();
         CreateMeasurementUnitsStream();
         CreatePreviewDataStream();
         CreateEntitiesDataStream();

         // Offset where entities data will start: the fixed header, then header, preview, classes
         // and measurement units precede it. Example: lengths 100, 200, 50 and 30 after the
         // 88-byte fixed header give 88+100+200+50+30 = 468.
         long fileLength = GetObjectMapLocation(sliceCount)
            + previewStream.Length
            + headerStream.Length
            + classesStream.Length
            + measurementUnitsStream.Length;

         // The argument is the entities start offset, not a length; it has to be known before the
         // section locator is built because the locator itself lies after the entities.
         CreateSectionLocatorStream((int)fileLength);
         // Slices are created after the section locator stream so its length advances the running
         // offset; the object map stream is still null here, so its record takes the current
         // offset without advancing it.
         CreateFileStructureSlices();
         // Runs after the slice list is complete because the object map writer reads that list.
         CreateObjectMapStream();

         // The header must go out first; WriteSlices assumes the output position starts at the
         // first slice.
         WriteFileHeader();
         WriteSlices();

         output.Flush();
      }

      private void CreateHeaderStream()
      {
         headerStream = new System.IO.MemoryStream();
         DwgHeaderWriter headerSectionWriter = new DwgHeaderWriter(headerStream, model);
         headerSectionWriter.WriteHeader();
      }

      /// <summary>
      /// Assigns each slice the running offset, starting at the end of the fixed header and growing
      /// by each non-null stream's length, in the same order WriteSlices writes them.
      /// </summary>
      private void CreateFileStructureSlices()
      {
         int streamStart = (int)GetObjectMapLocation(sliceCount);
         headerSlice = CreateSmallSlice(0, ref streamStart, headerStream);
         previewSlice = CreateSmallSlice(null, ref streamStart, previewStream);
         classesSlice = CreateSmallSlice(1, ref streamStart, classesStream);
         measurementUnitsSlice = CreateSmallSlice(4, ref streamStart, measurementUnitsStream);
         entitiesSlice = CreateSmallSlice(null, ref streamStart, entitiesStream);
         sectionLocatorSlice = CreateSmallSlice(2, ref streamStart, sectionLocatorStream);
         objectMapSlice = CreateSmallSlice(null, ref streamStart, objectMapStream);
      }

      /// <summary>
      /// A null stream leaves the offset unchanged, so a slice whose data is attached later shares
      /// its offset with the next slice.
      /// </summary>
      private ObjectRecord CreateSmallSlice(int? type, ref int location, System.IO.MemoryStream stream)
      {
         ObjectRecord slice = new ObjectRecord(type, location, stream);
         slices.Add(slice);
         if (stream != null)
            location += (int)stream.Length;
         return slice;
      }

      private void CreateObjectMapStream()
      {
         objectMapStream = new System.IO.MemoryStream();
         DwgFileWriter objectMapWriter = new DwgFileWriter(objectMapStream, model, slices);

         objectMapWriter.Write();

         // The slice was created before this stream existed, so its data is attached here.
         objectMapSlice.Data = objectMapStream;
      }

      private void CreateClassesStream()
      {
         classesStream = new System.IO.MemoryStream();
         ClassSectionWriter classesWriter = new ClassSectionWriter(classesStream, model);
         classesWriter.WriteFile();
      }

      /// <summary>
      /// Built before the slices, so its slice gets data at creation and advances the running
      /// offset.
      /// </summary>
      private void CreateMeasurementUnitsStream()
      {
         measurementUnitsStream = new System.IO.MemoryStream();
         MeasurementUnitsWriter.WriteMeasurementUnits(
            DwgBinaryStream.Create(measurementUnitsStream, version, encoding),
            model);
      }

      /// <summary>
      /// Renders model.Preview as PNG into memory; the writer object is kept for the later offset
      /// call.
      /// </summary>
      private void CreatePreviewDataStream()
      {
         previewStream = new System.IO.MemoryStream();
         previewWriter = new ThumbnailWriter(previewStream, model);

         previewWriter.WriteImage(
            model.Preview,
            System.Drawing.Imaging.ImageFormat.Png);
      }

      private void CreateEntitiesDataStream()
      {
         entitiesStream = new System.IO.MemoryStream();
         DwgEntityWriter entityWriter = new DwgEntityWriter(context, entitiesStream);
         entityWriter.WriteDocument();
         // The entity writer's pending records replace the field's initial empty list;
         // CreateSectionLocatorStream reads them afterwards.
         handleOffsets = entityWriter.PendingRecords;
      }

      /// <summary>
      /// Despite the parameter name, WriteFile passes the absolute entities start offset, which
      /// HandleMapWriter gets together with the handle offsets.
      /// </summary>
      private void CreateSectionLocatorStream(int entitiesStreamLength)
      {
         sectionLocatorStream = new System.IO.MemoryStream();
         HandleMapWriter sectionLocatorWriter = new HandleMapWriter(sectionLocatorStream, model, handleOffsets, entitiesStreamLength);

         sectionLocatorWriter.WriteEntries();
      }

      /// <summary>
      /// Recomputes every section offset from the same order used in CreateFileStructureSlices; the
      /// two must agree or the records point at the wrong bytes.
      /// </summary>
      private void WriteFileHeader()
      {
         // Now we can create the header section.
         int headerLocation = (int)GetObjectMapLocation(sliceCount);
         int previewLocation = headerLocation + (int)headerStream.Length;
         int classesLocation = previewLocation + (int)previewStream.Length;
         int measurementUnitsLocation = classesLocation + (int)classesStream.Length;
         // The section locator follows measurement units and entities, so both lengths are added.
         int sectionLocatorLocation = measurementUnitsLocation + (int)measurementUnitsStream.Length + (int)entitiesStream.Length;
         System.IO.MemoryStream finalHeaderStream = new System.IO.MemoryStream();
         DwgBitWriter headerWriter = DwgWriterBase.CreateContainerWriter(version, finalHeaderStream, encoding);
         // Takes bytes 0 to 5 of the ASCII-encoded version string.
         headerWriter.WriteBytes(Encodings.Ascii.GetBytes(model.Header.AcadVersionString), 0, 6);
         headerWriter.WriteBytes(new byte[] { 0, 0, 0, 0, 0, 15, 1 });
         headerWriter.WriteRawInt32(previewLocation);
         headerWriter.WriteByte(0);
         headerWriter.WriteByte(0);
         // The code page is stored as its table index, as a little-endian 16-bit value.
         int byteCodePage = CodePageTable.GetCodePageIndex(model.Header.DrawingCodePage);
         headerWriter.WriteBytes(LittleEndianBitConverter.GetBytes((short)byteCodePage), 0, 2);
         // Record count as four little-endian bytes; exactly this many 9-byte records must follow.
         headerWriter.WriteBytes(LittleEndianBitConverter.GetBytes(sliceCount), 0, 4);

         // Indices run 0 to 4 in fixed order; each record is an index byte, a 32-bit offset and a
         // 32-bit length.
         byte sectionIndex = 0;
         Write(headerWriter, sectionIndex++, headerLocation, (int)headerStream.Length);
         Write(headerWriter, sectionIndex++, classesLocation, (int)classesStream.Length);
         Write(headerWriter, sectionIndex++, sectionLocatorLocation, (int)sectionLocatorStream.Length);
         // Index 3 is written with zero offset and zero length.
         Write(headerWriter, sectionIndex++, 0, 0);
         Write(headerWriter, sectionIndex++, measurementUnitsLocation, (int)measurementUnitsStream.Length);

         headerWriter.Flush();
         // The header bytes are streamed straight to the output through CompressedWriter, which
         // builds a CRC seeded with 49345; the CRC covers the fields and records but not the CRC
         // or sentinel themselves.
         CompressedWriter crcStreamWriter = new CompressedWriter(output, 49345);
         crcStreamWriter.Write(finalHeaderStream.GetBuffer(), 0, (int)finalHeaderStream.Length);
         // CRC as 16 bits, then the sentinel, both written directly to the output after the
         // covered bytes.
         StreamHelpers.WriteUInt16(output, crcStreamWriter.Crc);
         output.Write(DwgConstants.sentinelBytes, 0, DwgConstants.sentinelBytes.Length);
      }

      /// <summary>
      /// Fixed header size: 25 bytes of leading fields (6 version, 7 fixed, 4 preview offset, two
      /// single bytes, 2 code page, 4 record count), 9 bytes per record, 2 for the CRC and 16
      /// reserved for the sentinel. With 5 records: 25+45+2+16 = 88; with 6: 97.
      /// </summary>
      private static long GetObjectMapLocation(int sliceCount)
      {
         return 25 + sliceCount * 9 + 2 + 16;
      }

      /// <summary>
      /// One 9-byte record, the size GetObjectMapLocation counts per record.
      /// </summary>
      private void Write(DwgBitWriter writer, byte index, int location, int length)
      {
         writer.WriteByte(index);
         writer.WriteRawInt32(location);
         writer.WriteRawInt32(length);
      }

      private void WriteStream(System.IO.MemoryStream data)
      {
         // GetBuffer returns the whole internal buffer, which can be longer than the data, so only
         // Length bytes are copied.
         output.Write(data.GetBuffer(), 0, (int)data.Length);
      }

      /// <summary>
      /// Writes the sections.
      /// </summary>
      private void WriteSlices()
      {
         // Every slice has data by now because the object map stream was attached last, so no null
         // check is made here.
         foreach (ObjectRecord slice in slices)
         {
            // We know exactly where the preview stream will be written.
            if (ReferenceEquals(slice, previewSlice))
            {
               // At this moment the output position is the preview's absolute offset, which the
               // preview writer receives before its buffer is copied.
               previewWriter.FixOffsets(output.Position);
            }
            WriteStream(slice.Data);
         }
      }
   }

   /// <summary>
   /// Five-record layout with a BMP preview: preview comes first, then header, classes, entities,
   /// section locator, object map, an empty type-3 slice and finally measurement units. Measurement
   /// units are built after the object map, so their slice starts empty and gets data later.
   /// </summary>
   internal class DwgWriterBmp
   {
      private DxfWriter2 context;
      private DxfModel model;
      private DxfVersion version;
      private System.IO.Stream output;
      private System.Text.Encoding encoding;
      private System.IO.MemoryStream headerStream;
      private ObjectRecord headerSlice;
      private System.IO.MemoryStream classesStream;
      private ObjectRecord classesSlice;
      /// <summary>
      /// Always empty; its zero length still enters the section locator offset, and it is never
      /// attached to a slice.
      /// </summary>
      private System.IO.MemoryStream reservedStream;
      private ThumbnailWriter previewWriter;
      private System.IO.MemoryStream previewStream;
      private ObjectRecord previewSlice;
      private System.IO.MemoryStream entitiesStream;
      private ObjectRecord entitiesSlice;
      private System.IO.MemoryStream sectionLocatorStream;
      private ObjectRecord sectionLocatorSlice;
      private System.IO.MemoryStream objectMapStream;
      private ObjectRecord objectMapSlice;
      private System.IO.MemoryStream measurementUnitsStream;
      private ObjectRecord measurementUnitsSlice;
      private List<HandleOffset> handleOffsets = new List<HandleOffset>();
      private List<ObjectRecord> slices = new List<ObjectRecord>();
      private int sliceCount = 5;

      public DwgWriterBmp(DxfWriter2 writer, System.IO.Stream stream)
      {
         if (!stream.CanSeek || !stream.CanWrite)
            throw new ArgumentException(StringLookup.GetString(90728));
         this.context = writer;
         this.model = writer.Model;
         this.output = stream;
         this.version = this.model.Header.AcadVersion;
         this.encoding = Encodings.GetEncoding((int)this.model.Header.DrawingCodePage);
      }

      public static void Save(DxfWriter2 writer, System.IO.Stream stream)
      {
         DwgWriterBmp bmpWriter = new DwgWriterBmp(writer, stream);
         bmpWriter.WriteFile();
      }

      public void WriteFile()
      {
         CreateHeaderStream();
         CreateClassesStream();
         CreateReservedStream();
         CreatePreviewDataStream();
         CreateEntitiesDataStream();

         // Entities start after the fixed header, preview, header and classes; measurement units
         // come later and are not counted.
         long fileLength = GetObjectMapLocation(sliceCount)
            + previewStream.Length
            + headerStream.Length
            + classesStream.Length;

         CreateSectionLocatorStream((int)fileLength);
         CreateFileStructureSlices();
         CreateObjectMapStream();
         // Built after the object map, so the object map writer sees the measurement units slice
         // before its data is attached.
         CreateMeasurementUnitsStream();

         WriteFileHeader();
         WriteSlices();

         output.Flush();
      }

      private void CreateHeaderStream()
      {
         headerStream = new System.IO.MemoryStream();
         DwgHeaderWriter headerSectionWriter = new DwgHeaderWriter(headerStream, model);
         headerSectionWriter.WriteHeader();
      }

      /// <summary>
      /// Object map and measurement units streams are still null here, so neither advances the
      /// running offset and both get the offset just past the section locator.
      /// </summary>
      private void CreateFileStructureSlices()
      {
         int streamStart = (int)GetObjectMapLocation(sliceCount);
         previewSlice = CreateSmallSlice(null, ref streamStart, previewStream);
         headerSlice = CreateSmallSlice(0, ref streamStart, headerStream);
         classesSlice = CreateSmallSlice(1, ref streamStart, classesStream);
         entitiesSlice = CreateSmallSlice(null, ref streamStart, entitiesStream);
         sectionLocatorSlice = CreateSmallSlice(2, ref streamStart, sectionLocatorStream);
         objectMapSlice = CreateSmallSlice(null, ref streamStart, objectMapStream);
         // Uses the plain-offset overload, so this type-3 slice gets offset 0 and no data and
         // leaves the running offset alone; WriteSlices skips it.
         CreateSmallSlice(3, 0, null);
         measurementUnitsSlice = CreateSmallSlice(4, ref streamStart, measurementUnitsStream);
      }

      /// <summary>
      /// Delegates to the plain-offset overload, then advances the caller's offset by the stream
      /// length when there is a stream.
      /// </summary>
      private ObjectRecord CreateSmallSlice(int? type, ref int location, System.IO.MemoryStream stream)
      {
         ObjectRecord slice = CreateSmallSlice(type, location, stream);
         if (stream != null)
            location += (int)stream.Length;
         return slice;
      }

      private ObjectRecord CreateSmallSlice(int? type, int location, System.IO.MemoryStream stream)
      {
         ObjectRecord slice = new ObjectRecord(type, location, stream);
         slices.Add(slice);
         return slice;
      }

      private void CreateObjectMapStream()
      {
         objectMapStream = new System.IO.MemoryStream();
         DwgFileWriter objectMapWriter = new DwgFileWriter(objectMapStream, model, slices);

         objectMapWriter.Write();

         objectMapSlice.Data = objectMapStream;
      }

      private void CreateMeasurementUnitsStream()
      {
         measurementUnitsStream = new System.IO.MemoryStream();
         MeasurementUnitsWriter.WriteMeasurementUnits(
            DwgBinaryStream.Create(measurementUnitsStream, version, encoding),
            this.model);
         // Attaches data to the slice created while this stream was still null.
         measurementUnitsSlice.Data = measurementUnitsStream;
      }

      private void CreateClassesStream()
      {
         classesStream = new System.IO.MemoryStream();
         ClassSectionWriter classesWriter = new ClassSectionWriter(classesStream, model);
         classesWriter.WriteFile();
      }

      /// <summary>
      /// Serves only as a zero-length term in the header offsets.
      /// </summary>
      private void CreateReservedStream()
      {
         reservedStream = new System.IO.MemoryStream();
      }

      private void CreatePreviewDataStream()
      {
         previewStream = new System.IO.MemoryStream();
         previewWriter = new ThumbnailWriter(previewStream, this.model);

         previewWriter.WriteImage(
            this.model.Preview,
            System.Drawing.Imaging.ImageFormat.Bmp);
      }

      private void CreateEntitiesDataStream()
      {
         entitiesStream = new System.IO.MemoryStream();
         DwgEntityWriter entityWriter = new DwgEntityWriter(context, entitiesStream);
         entityWriter.WriteDocument();
         handleOffsets = entityWriter.PendingRecords;
      }

      private void CreateSectionLocatorStream(int entitiesStreamLength)
      {
         sectionLocatorStream = new System.IO.MemoryStream();
         HandleMapWriter sectionLocatorWriter = new HandleMapWriter(sectionLocatorStream, this.model, handleOffsets, entitiesStreamLength);

         sectionLocatorWriter.WriteEntries();
      }

      private void WriteFileHeader()
      {
         // Now we can create the header section.
         int previewLocation = (int)GetObjectMapLocation(sliceCount);
         int headerLocation = previewLocation + (int)previewStream.Length;
         int classesLocation = headerLocation + (int)headerStream.Length;
         // Section locator follows classes, the empty reserved stream and entities.
         int sectionLocatorLocation = classesLocation + (int)classesStream.Length + (int)reservedStream.Length + (int)entitiesStream.Length;
         // Measurement units follow the section locator and the object map. Example: locator at
         // 900 with length 60 and object map length 40 gives 1000.
         int measurementUnitsLocation = sectionLocatorLocation + (int)sectionLocatorStream.Length + (int)objectMapStream.Length;
         System.IO.MemoryStream finalHeaderStream = new System.IO.MemoryStream();
         DwgBitWriter headerWriter = DwgWriterBase.CreateContainerWriter(version, finalHeaderStream, Encodings.GetEncoding((int)model.Header.DrawingCodePage));
         headerWriter.WriteBytes(Encodings.Ascii.GetBytes(model.Header.AcadVersionString), 0, 6);
         headerWriter.WriteBytes(new byte[] { 0, 0, 0, 0, 0, 15, 1 });
         headerWriter.WriteRawInt32(previewLocation);
         headerWriter.WriteByte(27);
         headerWriter.WriteByte(0x19);
         int byteCodePage = CodePageTable.GetCodePageIndex(model.Header.DrawingCodePage);
         headerWriter.WriteBytes(LittleEndianBitConverter.GetBytes((short)byteCodePage), 0, 2);
         headerWriter.WriteBytes(LittleEndianBitConverter.GetBytes(sliceCount), 0, 4);

         byte sectionIndex = 0;
         Write(headerWriter, sectionIndex++, headerLocation, (int)headerStream.Length);
         Write(headerWriter, sectionIndex++, classesLocation, (int)classesStream.Length);
         Write(headerWriter, sectionIndex++, sectionLocatorLocation, (int)sectionLocatorStream.Length);
         Write(headerWriter, sectionIndex++, 0, 0);
         Write(headerWriter, sectionIndex++, measurementUnitsLocation, (int)measurementUnitsStream.Length);

         headerWriter.Flush();
         // Here the CRC is computed over the buffered bytes after Flush and then appended, with
         // the sentinel, to the same memory stream, which reaches the output in one write.
         ushort headerCrc = CompressedWriter.ComputeCrc(49345, finalHeaderStream.GetBuffer(), 0L, finalHeaderStream.Length);
         headerWriter.WriteRawShort((short)headerCrc);
         headerWriter.WriteBytes(DwgConstants.sentinelBytes, 0, DwgConstants.sentinelBytes.Length);
         output.Write(finalHeaderStream.GetBuffer(), 0, (int)finalHeaderStream.Length);
      }

      private static long GetObjectMapLocation(int sliceCount)
      {
         return 25 + sliceCount * 9 + 2 + 16;
      }

      private void Write(DwgBitWriter writer, byte index, int location, int length)
      {
         writer.WriteByte(index);
         writer.WriteRawInt32(location);
         writer.WriteRawInt32(length);
      }

      private void WriteStream(System.IO.MemoryStream data)
      {
         output.Write(data.GetBuffer(), 0, (int)data.Length);
      }

      /// <summary>
      /// Writes the sections that have data.
      /// </summary>
      private void WriteSlices()
      {
         foreach (ObjectRecord slice in slices)
         {
            // Skips slices without data, which is only the type-3 record; measurement units and
            // object map have data attached by now.
            if (slice.Data != null)
            {
               // We know exactly where the preview stream will be written.
               if (ReferenceEquals(slice, previewSlice))
               {
                  previewWriter.FixOffsets(output.Position);
               }
               WriteStream(slice.Data);
            }
         }
      }
   }

   /// <summary>
   /// Six-record BMP variant that adds a header data section (type 5) directly after the fixed
   /// header and an empty file dependencies section (type 3) between object map and measurement
   /// units.
   /// </summary>
   internal class DwgWriterBmpExtended
   {
      private DxfWriter2 context;
      private DxfModel model;
      private DxfVersion version;
      private System.IO.Stream output;
      private System.Text.Encoding encoding;
      private System.IO.MemoryStream headerDataStream;
      private ObjectRecord headerDataSlice;
      private System.IO.MemoryStream headerStream;
      private ObjectRecord headerSlice;
      private System.IO.MemoryStream classesStream;
      private ObjectRecord classesSlice;
      private System.IO.MemoryStream reservedStream;
      private ThumbnailWriter previewWriter;
      private System.IO.MemoryStream previewStream;
      private ObjectRecord previewSlice;
      private System.IO.MemoryStream entitiesStream;
      private ObjectRecord entitiesSlice;
      private System.IO.MemoryStream sectionLocatorStream;
      private ObjectRecord sectionLocatorSlice;
      private System.IO.MemoryStream objectMapStream;
      private ObjectRecord objectMapSlice;
      private System.IO.MemoryStream fileDependenciesStream;
      private ObjectRecord fileDependenciesSlice;
      private System.IO.MemoryStream measurementUnitsStream;
      private ObjectRecord measurementUnitsSlice;
      private List<HandleOffset> handleOffsets = new List<HandleOffset>();
      private List<ObjectRecord> slices = new List<ObjectRecord>();
      /// <summary>
      /// Six because WriteFileHeader emits records 0 to 5; the data start becomes 25+54+2+16 = 97.
      /// </summary>
      private int sliceCount = 6;

      public DwgWriterBmpExtended(DxfWriter2 writer, System.IO.Stream stream)
      {
         if (!stream.CanSeek || !stream.CanWrite)
            throw new ArgumentException(StringLookup.GetString(90673));
         context = writer;
         model = writer.Model;
         output = stream;
         version = model.Header.AcadVersion;
         encoding = Encodings.GetEncoding((int)model.Header.DrawingCodePage);
      }

      public static void Save(DxfWriter2 writer, System.IO.Stream stream)
      {
         DwgWriterBmpExtended extendedWriter = new DwgWriterBmpExtended(writer, stream);
         extendedWriter.WriteFile();
      }

      public void WriteFile()
      {
         // Header data is built first because its length shifts every later offset.
         CreateHeaderDataSectionStream();
         CreateHeaderStream();
         CreateClassesStream();
         CreateReservedStream();
         CreatePreviewDataStream();
         CreateEntitiesDataStream();
         long dataStart = GetObjectMapLocation(sliceCount);
         long headerDataLength = headerDataStream != null ? headerDataStream.Length : 0L;

         // Entities start offset: header data, preview, header and classes precede it. Example: 97
         // plus lengths 40, 200, 100 and 50 gives 487.
         long fileLength = dataStart
            + headerDataLength
            + previewStream.Length
            + headerStream.Length
            + classesStream.Length;

         CreateSectionLocatorStream((int)fileLength);
         CreateFileStructureSlices();
         CreateObjectMapStream();
         // File dependencies and measurement units are built after the slices, so their slices
         // start empty and get data attached here.
         CreateFileDependenciesStream();
         CreateMeasurementUnitsStream();

         WriteFileHeader();
         WriteSlices();
         output.Flush();
      }

      private void CreateHeaderDataSectionStream()
      {
         headerDataStream = new System.IO.MemoryStream();
         DwgFileHeaderWriter headerDataWriter = new DwgFileHeaderWriter(headerDataStream, model, encoding);
         headerDataWriter.WriteHeader();
      }

      private void CreateHeaderStream()
      {
         headerStream = new System.IO.MemoryStream();
         DwgHeaderWriter headerSectionWriter = new DwgHeaderWriter(headerStream, model);
         headerSectionWriter.WriteHeader();
      }

      private void CreateFileStructureSlices()
      {
         int streamStart = (int)GetObjectMapLocation(sliceCount);
         // Type 5 matches the last header record, index 5, which points at this section.
         headerDataSlice = CreateSmallSlice(5, ref streamStart, headerDataStream);
         previewSlice = CreateSmallSlice(null, ref streamStart, previewStream);
         headerSlice = CreateSmallSlice(0, ref streamStart, headerStream);
         classesSlice = CreateSmallSlice(1, ref streamStart, classesStream);
         entitiesSlice = CreateSmallSlice(null, ref streamStart, entitiesStream);
         sectionLocatorSlice = CreateSmallSlice(2, ref streamStart, sectionLocatorStream);
         // Object map, file dependencies and measurement units streams are all null at this point,
         // so these three records share the offset just past the section locator.
         objectMapSlice = CreateSmallSlice(null, ref streamStart, objectMapStream);
         fileDependenciesSlice = CreateSmallSlice(3, ref streamStart, fileDependenciesStream);
         measurementUnitsSlice = CreateSmallSlice(4, ref streamStart, measurementUnitsStream);
      }

      private ObjectRecord CreateSmallSlice(int? type, ref int location, System.IO.MemoryStream stream)
      {
         ObjectRecord slice = new ObjectRecord(type, location, stream);
         slices.Add(slice);
         if (stream != null)
            location += (int)stream.Length;
         return slice;
      }

      private void CreateObjectMapStream()
      {
         objectMapStream = new System.IO.MemoryStream();
         DwgFileWriter objectMapWriter = new DwgFileWriter(objectMapStream, model, slices);

         objectMapWriter.Write();

         objectMapSlice.Data = objectMapStream;
      }

      private void CreateFileDependenciesStream()
      {
         fileDependenciesStream = new System.IO.MemoryStream();
         // The stream stays empty; attaching it gives every slice non-null data, which WriteSlices
         // relies on since it has no null check.
         fileDependenciesSlice.Data = fileDependenciesStream;
      }

      private void CreateMeasurementUnitsStream()
      {
         measurementUnitsStream = new System.IO.MemoryStream();
         MeasurementUnitsWriter.WriteMeasurementUnits(
            DwgBinaryStream.Create(measurementUnitsStream, version, encoding),
            model);
         measurementUnitsSlice.Data = measurementUnitsStream;
      }

      private void CreateClassesStream()
      {
         classesStream = new System.IO.MemoryStream();
         ClassSectionWriter classesWriter = new ClassSectionWriter(classesStream, model);
         classesWriter.WriteFile();
      }

      private void CreateReservedStream()
      {
         reservedStream = new System.IO.MemoryStream();
      }

      private void CreatePreviewDataStream()
      {
         previewStream = new System.IO.MemoryStream();
         previewWriter = new ThumbnailWriter(previewStream, model);
         previewWriter.WriteImage(model.Preview, System.Drawing.Imaging.ImageFormat.Bmp);
      }

      private void CreateEntitiesDataStream()
      {
         entitiesStream = new System.IO.MemoryStream();
         DwgEntityWriter entityWriter = new DwgEntityWriter(context, entitiesStream);
         entityWriter.WriteDocument();
         handleOffsets = entityWriter.PendingRecords;
      }

      private void CreateSectionLocatorStream(int entitiesStreamLength)
      {
         sectionLocatorStream = new System.IO.MemoryStream();
         HandleMapWriter sectionLocatorWriter = new HandleMapWriter(sectionLocatorStream, model, handleOffsets, entitiesStreamLength);

         sectionLocatorWriter.WriteEntries();
      }

      private void WriteFileHeader()
      {
         // Offsets follow slice order: header data, preview, header, classes, entities, section
         // locator, object map; the empty reserved and file dependencies streams add nothing.
         int headerDataLocation = (int)GetObjectMapLocation(sliceCount);
         int previewLocation = headerDataLocation + (int)headerDataStream.Length;
         int headerLocation = previewLocation + (int)previewStream.Length;
         int classesLocation = headerLocation + (int)headerStream.Length;
         int sectionLocatorLocation = classesLocation + (int)classesStream.Length + (int)reservedStream.Length + (int)entitiesStream.Length;
         int measurementUnitsLocation = sectionLocatorLocation + (int)sectionLocatorStream.Length + (int)objectMapStream.Length;
         // Now we can create the header section.
         System.IO.MemoryStream finalHeaderStream = new System.IO.MemoryStream();
         DwgBitWriter finalHeaderWriter = DwgWriterBase.CreateContainerWriter(version, finalHeaderStream, Encodings.GetEncoding((int)model.Header.DrawingCodePage));
         finalHeaderWriter.WriteBytes(Encodings.Ascii.GetBytes(model.Header.AcadVersionString), 0, 6);
         finalHeaderWriter.WriteBytes(new byte[] { 0, 0, 0, 0, 0, 15, 1 });
         finalHeaderWriter.WriteRawInt32(previewLocation);
         finalHeaderWriter.WriteByte(27);
         finalHeaderWriter.WriteByte(25);
         int byteCodePage = CodePageTable.GetCodePageIndex(model.Header.DrawingCodePage);
         finalHeaderWriter.WriteBytes(LittleEndianBitConverter.GetBytes((short)byteCodePage), 0, 2);
         finalHeaderWriter.WriteBytes(LittleEndianBitConverter.GetBytes(sliceCount), 0, 4);

         byte sectionIndex = 0;
         Write(finalHeaderWriter, sectionIndex++, headerLocation, (int)headerStream.Length);
         Write(finalHeaderWriter, sectionIndex++, classesLocation, (int)classesStream.Length);
         Write(finalHeaderWriter, sectionIndex++, sectionLocatorLocation, (int)sectionLocatorStream.Length);
         Write(finalHeaderWriter, sectionIndex++, 0, 0);
         Write(finalHeaderWriter, sectionIndex++, measurementUnitsLocation, (int)measurementUnitsStream.Length);
         // Record 5 points at the header data section, which sits first after the fixed header.
         Write(finalHeaderWriter, sectionIndex++, headerDataLocation, (int)headerDataStream.Length);
         finalHeaderWriter.Flush();
         // CRC over the header bytes after Flush, appended with the sentinel before the whole
         // buffer is copied out.
         ushort headerCrc = CompressedWriter.ComputeCrc(49345, finalHeaderStream.GetBuffer(), 0L, finalHeaderStream.Length);
         finalHeaderWriter.WriteRawShort((short)headerCrc);
         finalHeaderWriter.WriteBytes(DwgConstants.sentinelBytes, 0, DwgConstants.sentinelBytes.Length);
         output.Write(finalHeaderStream.GetBuffer(), 0, (int)finalHeaderStream.Length);
      }

      private static long GetObjectMapLocation(int sliceCount)
      {
         return 25 + sliceCount * 9 + 2 + 16;
      }

      private void Write(DwgBitWriter writer, byte index, int location, int length)
      {
         writer.WriteByte(index);
         writer.WriteRawInt32(location);
         writer.WriteRawInt32(length);
      }

      private void WriteStream(System.IO.MemoryStream data)
      {
         output.Write(data.GetBuffer(), 0, (int)data.Length);
      }

      /// <summary>
      /// Writes the sections.
      /// </summary>
      private void WriteSlices()
      {
         foreach (ObjectRecord slice in slices)
         {
            // We know exactly where the preview stream will be written.
            if (ReferenceEquals(slice, previewSlice))
            {
               // The current output position is the preview's absolute offset; the preview writer
               // receives it before its bytes are copied.
               previewWriter.FixOffsets(output.Position);
            }
            WriteStream(slice.Data);
         }
      }
   }
}
