/*
 * Serializes a DxfModel into a paged DWG container on a seekable stream. Each section's content is
 * first built in its own memory stream, then cut into pages that may be LZ77-compressed, get
 * checksums and Reed-Solomon parity, and are appended at 32-byte boundaries. Every appended block
 * is recorded in a shared page list, from which a section map and a page map are built and each
 * stored twice. A FileLayout record collecting those positions and checksums is then compressed,
 * parity-encoded and written both at the end of the file and at offset 128, and a 128-byte file
 * header is written last at offset 0. A Mersenne Twister seeded at construction supplies padding
 * bytes and random seeds, and Save's fixed step order matters because later steps read positions
 * and counts that earlier steps leave in fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Dwg.Dwg2007;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Drawing;
using FileInfo = QUAVIRA.Drawing.FileInfo;

namespace QUAVIRA.Cad.IO.Dwg
{
   /// <summary>
   /// Helper class for serializing a DWG to a stream.
   /// </summary>
   partial class DwgWriter3
   {
      /// <summary>
      /// Writer context; the model is taken from it and it is passed on to the entity writer.
      /// </summary>
      private DxfWriter2 context;
      private DxfModel model;
      private DxfVersion version;
      private Stream stream;
      private Encoding encoding;
      /// <summary>
      /// Seed for the Adler-32 and CRC-64 checksums of every data page; set to zero in the
      /// constructor and not reassigned elsewhere in this class.
      /// </summary>
      private uint checksumSeed;
      private Section dependenciesSection;
      private Section infoSection;
      /// <summary>
      /// Kept after WritePreview so Save can patch image offsets once the preview's file position
      /// is known.
      /// </summary>
      private ThumbnailWriter thumbnailWriter;
      private Section previewSection;
      private Section summarySection;
      private Section revisionSection;
      private Section entitiesSection;
      private Section headerValuesSection;
      private Section unitsSection;
      private Section handleMapSection;
      private Section classesSection;
      private Section fileHeaderDataSection;
      private Section dwgHeaderSection;

      /// <summary>Size of DWG file header.</summary>
      public const int SmallPageSize = 128;
      /// <summary>Size of the encoded header.</summary>
      public const int PageSize = 1024;
      public const int DataPageSize = 1024;
      /// <summary>Size of the file header and the encoded header.</summary>
      public const int HeaderLength = SmallPageSize + PageSize;
      /// <summary>File layout values.</summary>
      private FileLayout layout = new FileLayout();
      /// <summary>Random generator for seeds and padding bytes.</summary>
      private MersenneTwister twister = new MersenneTwister();
      /// <summary>
      /// 2176 bytes: the 1152-byte header block plus one 1024-byte data page.
      /// </summary>
      public const int FileHeaderBlockSize = HeaderLength + DataPageSize;
      public const int Header2ndLength = 232;
      /// <summary>
      /// Equals 34 eight-byte values, the size of the record WriteLayout produces;
      /// WriteEncodedLayout tests the same 272 figure.
      /// </summary>
      public const int ClassHeaderSize = 272;

      /// <summary>List of section descriptors.</summary>
      private List<Section> sections = new List<Section>();
      /// <summary>Page map context.</summary>
      private Dwg2007Header pageMap = new Dwg2007Header();
      /// <summary>Copy of the page map context.</summary>
      private Dwg2007Header pageMapCopy = new Dwg2007Header();
      /// <summary>List of page descriptors.</summary>
      private List<Dwg2007.ObjectRecord> pages = new List<Dwg2007.ObjectRecord>();
      /// <summary>List of handle offsets.</summary>
      private List<HandleOffset> handleOffsets = new List<HandleOffset>();

      /// <summary>
      /// Initializes a new instance of the <see cref="DwgWriter3"/> class.
      /// </summary>
      /// <param name="context"></param>
      /// <param name="output"></param>
      public DwgWriter3(DxfWriter2 context, Stream output)
      {
         // Blocks are written at reserved positions after the data is appended (the header block
         // at the start, the page map slots), so the stream must seek as well as write.
         if (!output.CanSeek || !output.CanWrite)
         {
            throw new ArgumentException(global::StringLookup.GetString(91372));
         }

         this.context = context;
         model = context.Model;
         stream = output;
         version = model.Header.AcadVersion;
         // The drawing's code page selects the text encoding used by every DwgBinaryStream created
         // here.
         encoding = QUAVIRA.Text.Encodings.GetEncoding((int) model.Header.DrawingCodePage);
         // Eight bytes from System.Random seed the twister, so padding bytes and the random header
         // seed differ between runs.
         Random random = new Random();
         byte[] buffer = new byte[8];
         random.NextBytes(buffer);
         twister.SetSeed(LittleEndianBitConverter.ToUInt64(buffer));
         // Zero checksum seed; the same zero becomes the initial SectionCount, SectionAlignment
         // and SectionSize, and the last two later serve as seeds for the section map and page map
         // before WriteEncodedLayout encodes them.
         checksumSeed = 0u;
         // The twister's initial seed is stored in the layout record.
         layout.TrailerPadding = twister.InitialSeed;
         layout.SectionCount = checksumSeed;
         layout.SectionAlignment = checksumSeed;
         layout.SectionSize = checksumSeed;
      }

      /// <summary>
      /// Writes the DWG.
      /// </summary>
      /// <param name="context"></param>
      /// <param name="output"></param>
      public static void Write(DxfWriter2 context, Stream output)
      {
         DwgWriter3 writer = new DwgWriter3(context, output);
         writer.Save();
      }

      /// <summary>
      /// Writes the DWG.
      /// </summary>
      public void Save()
      {
         // Phase one fills each section's memory stream and writes nothing to the output.
         // WriteEntities must precede WriteHeaderValues and WriteHandleMap, which read the handle
         // offsets it collects.
         CreateSections();
         WriteSummaryInfo();
         WritePreview();
         WriteModelData();
         WriteFileDependencies();
         WriteRevisionHistory();
         WriteEntities();
         WriteHeaderValues();
         WriteMeasurementUnits();
         WriteHandleMap();
         WriteClasses();
         WriteFileHeaderData();
         WriteDwgHeader();
         // Reserves the 1152-byte header block (128-byte file header plus 1024-byte encoded
         // layout), filled last by WriteEncodedLayout and WriteFileHeader. 1152 is a multiple of
         // 32, which WritePageData requires of the position.
         for (int i = 0; i < HeaderLength; i++)
         {
            stream.WriteByte(0);
         }

         // Totals the pages of all sections to size the page map's reserved slots.
         int num = 0;
         foreach (Section section in sections)
         {
            section.ComputePageCount();
            num += (int) section.PageCount;
         }

         // Two page-map-sized blocks are written first, so they become pages[0] and pages[1] at
         // the start of the data area; WritePageMap later overwrites both with the encoded page
         // map.
         byte[] array = new byte[GetPageMapSize(num)];
         WritePageData(pageMap, array, 0, array.Length);
         WritePageData(pageMapCopy, array, 0, array.Length);
         WriteSection(summarySection);
         // Called right before the preview pages are appended, with the file position where the
         // preview's first page will begin.
         thumbnailWriter.FixOffsets(stream.Position);
         WriteSection(previewSection);
         WriteSection(infoSection);
         WriteSection(dependenciesSection);
         WriteSection(revisionSection);
         WriteSection(entitiesSection);
         WriteSection(headerValuesSection);
         WriteSection(unitsSection);
         WriteSection(handleMapSection);
         WriteSection(classesSection);
         WriteSection(fileHeaderDataSection);
         WriteSection(dwgHeaderSection);
         // WriteSectionMap will add two more pages numbered Count + 1 and Count + 2, so
         // ObjectOffset and TableOffset get the second copy's number and StreamOffset the first
         // copy's.
         layout.ObjectOffset = (uint) (pages.Count + 2);
         layout.TableOffset = layout.ObjectOffset;
         layout.StreamOffset = layout.ObjectOffset - 1;
         // Order matters: the page map lists the section map pages, the layout records both maps'
         // values and encodes the seeds they used, and the file header reads the final page
         // positions.
         WriteSectionMap();
         WritePageMap();
         WriteEncodedLayout();
         WriteFileHeader();
         stream.Flush();
      }

      /// <summary>
      /// Inserts the section descriptors into sections.
      /// </summary>
      private void CreateSections()
      {
         // Only versions before Dxf32 get the dependencies section; the page size set here is
         // replaced in WriteFileDependencies.
         if (version < DxfVersion.Dxf32)
         {
            dependenciesSection = Section.Create(StringLookup.GetString(91317));
            Section dependencies = dependenciesSection;
            dependencies.DecompressedSize = 1816266186u;
            if (model.FileDependencies.Count > 1)
            {
               int count = model.FileDependencies.Count;
               // Example: 4 dependencies give 128 * (4 + 2) = 768 bytes.
               dependencies.PageSize = (ulong) (128 * (count + (count >> 1)));
            }
            else
            {
               dependencies.PageSize = 256u;
            }

            dependencies.CompressedSize = 2u;
            // Encoding 1 selects the sequential page layout in WritePage (data kept contiguous,
            // parity after it); encoding 4 selects interleaved codewords.
            dependencies.Encoding = 1u;
            sections.Add(dependencies);
         }

         infoSection = Section.Create(StringLookup.GetString(91300));
         Section info = infoSection;
         info.DecompressedSize = 1067451454u;
         info.PageSize = 768u;
         info.CompressedSize = 0u;
         info.Encoding = 1u;
         sections.Add(info);
         previewSection = Section.Create(StringLookup.GetString(91287));
         Section preview = previewSection;
         preview.DecompressedSize = 1084884083u;
         preview.PageSize = 1024u;
         preview.CompressedSize = 0u;
         preview.Encoding = 1u;
         sections.Add(preview);
         summarySection = Section.Create(StringLookup.GetString(91290));
         Section summary = summarySection;
         summary.DecompressedSize = 1903822351u;
         summary.PageSize = 128u;
         summary.CompressedSize = 0u;
         summary.Encoding = 1u;
         sections.Add(summary);
         revisionSection = Section.Create(StringLookup.GetString(91273));
         Section revisions = revisionSection;
         revisions.DecompressedSize = 1621231027u;
         revisions.PageSize = 4096u;
         revisions.CompressedSize = 0u;
         revisions.Encoding = 4u;
         // Pages of compressed sections are LZ77-compressed in WritePage when that makes them
         // smaller.
         revisions.IsCompressed = true;
         sections.Add(revisions);
         entitiesSection = Section.Create(StringLookup.GetString(91257));
         Section entities = entitiesSection;
         entities.DecompressedSize = 1733035433u;
         // Large sections are cut into pages of 63488 bytes by WriteSection.
         entities.PageSize = 63488u;
         entities.CompressedSize = 0u;
         entities.Encoding = 4u;
         entities.IsCompressed = true;
         sections.Add(entities);
         headerValuesSection = Section.Create(StringLookup.GetString(91240));
         Section headerValues = headerValuesSection;
         headerValues.DecompressedSize = 2011301407u;
         headerValues.PageSize = 63488u;
         headerValues.CompressedSize = 0u;
         headerValues.Encoding = 4u;
         headerValues.IsCompressed = true;
         sections.Add(headerValues);
         unitsSection = Section.Create(StringLookup.GetString(91206));
         Section units = unitsSection;
         units.DecompressedSize = 1242825934u;
         units.PageSize = 1024u;
         units.CompressedSize = 0u;
         units.Encoding = 4u;
         units.IsCompressed = true;
         sections.Add(units);
         handleMapSection = Section.Create(StringLookup.GetString(91208));
         Section handleMap = handleMapSection;
         handleMap.DecompressedSize = 1064174672u;
         handleMap.PageSize = 63488u;
         handleMap.CompressedSize = 0u;
         handleMap.Encoding = 4u;
         handleMap.IsCompressed = true;
         sections.Add(handleMap);
         classesSection = Section.Create(StringLookup.GetString(91195));
         Section classes = classesSection;
         classes.DecompressedSize = 1062470751u;
         classes.PageSize = 63488u;
         classes.CompressedSize = 0u;
         classes.Encoding = 4u;
         classes.IsCompressed = true;
         sections.Add(classes);
         fileHeaderDataSection = Section.Create(StringLookup.GetString(91182));
         Section fileHeaderData = fileHeaderDataSection;
         fileHeaderData.DecompressedSize = 1425016074u;
         fileHeaderData.PageSize = 2048u;
         fileHeaderData.CompressedSize = 0u;
         fileHeaderData.Encoding = 4u;
         fileHeaderData.IsCompressed = true;
         sections.Add(fileHeaderData);
         dwgHeaderSection = Section.Create(StringLookup.GetString(91167));
         Section dwgHeader = dwgHeaderSection;
         dwgHeader.DecompressedSize = 850920409u;
         dwgHeader.PageSize = 2048u;
         dwgHeader.CompressedSize = 0u;
         dwgHeader.Encoding = 4u;
         dwgHeader.IsCompressed = true;
         sections.Add(dwgHeader);
         // The section count plus one is stored in the layout record.
         layout.CompressedOffset = (ulong) (sections.Count + 1);
      }

      /// <summary>
      /// Saves the encoded file layout at the end of the output and after the file header.
      /// </summary>
      private unsafe void WriteEncodedLayout()
      {
         // Appended after all pages, both section map copies and the page map.
         stream.Position = stream.Length;
         // SecondaryHeaderSize is the end of the file once this 1024-byte block is appended;
         // IndexOffset is this block's position relative to the end of the header block.
         layout.SecondaryHeaderSize = (ulong) (stream.Length + 1024);
         layout.IndexOffset = (ulong) (stream.Position - HeaderLength);
         // SectionSize and SectionAlignment already served as seeds for the section map and page
         // map; only now are they replaced by their twister-encoded form, so this must run after
         // WriteSectionMap and WritePageMap.
         layout.SectionSize = twister.EncodeFlags((uint) layout.SectionSize);
         layout.SectionAlignment = twister.EncodeFlags((uint) layout.SectionAlignment);
         KeyBlock keyBlock = new KeyBlock();
         keyBlock.Initialize(layout.SectionCount, twister);
         layout.HeaderPadding = twister.EncodeFlags((uint) (layout.SectionCount & 0xFFFF));
         MemoryStream memoryStream = new MemoryStream();
         DwgBinaryStream writer = DwgBinaryStream.Create(memoryStream, version, encoding);
         // WriteLayout emits 34 eight-byte fields, 272 bytes. The CRC-64 is computed while the
         // last field is still zero and then stored in that field at offset 264 (33 * 8).
         WriteLayout(writer);
         ulong num = Crc64Base.Forward.ComputeChecksum(memoryStream.GetBuffer(), 0u, (uint) memoryStream.Length, Crc64Base.MixSecondary(0u, (uint) memoryStream.Length));
         memoryStream.Position = 264L;
         writer.WriteUInt64(num);
         // The compressed form is kept only when it is shorter; otherwise the raw 272-byte record
         // is used.
         Lz77Compressor compressor = new Lz77Compressor();
         MemoryStream memoryStream2 = new MemoryStream();
         compressor.CompressRange(memoryStream.GetBuffer(), 0, (int) memoryStream.Length, memoryStream2);
         if (memoryStream2.Length >= memoryStream.Length)
         {
            memoryStream2 = memoryStream;
         }

         ulong num2 = Crc64Base.Forward.ComputeChecksum(memoryStream2.GetBuffer(), 0u, (uint) memoryStream2.Length, Crc64Base.MixSecondary(0u, (uint) memoryStream2.Length));
         // A random 64-bit value and its rotation by itself form a 16-byte block whose CRC-64
         // heads the header.
         MemoryStream seedStream = new MemoryStream(12);
         DwgBinaryStream seedWriter = DwgBinaryStream.Create(seedStream, version, encoding);
         ulong num3 = twister.NextUInt64();
         seedWriter.WriteUInt64(num3);
         seedWriter.WriteUInt64(KeyBlock.RotateLeft(num3, num3));
         ulong num4 = Crc64Base.Forward.ComputeChecksum(seedStream.GetBuffer(), 0u, (uint) seedStream.Length, Crc64Base.MixPrimary(0uL, (uint) seedStream.Length));
         MemoryStream memoryStream3 = new MemoryStream(1024);
         DwgBinaryStream headerWriter = DwgBinaryStream.Create(memoryStream3, version, encoding);
         // Header prefix: seed-block CRC, random value, payload CRC, payload length. The length is
         // written as is for a compressed payload and as -272 for the raw record; any other size
         // throws.
         headerWriter.WriteUInt64(num4);
         headerWriter.WriteUInt64(num3);
         headerWriter.WriteUInt64(num2);
         if (memoryStream2.Length < 272)
         {
            headerWriter.WriteInt64(memoryStream2.Length);
         }
         else if (memoryStream2.Length == 272)
         {
            headerWriter.WriteInt64(-272);
         }
         else
         {
            throw new Exception();
         }

         memoryStream3.Write(memoryStream2.GetBuffer(), 0, (int) memoryStream2.Length);
         // Three message lengths of data are encoded into three codewords, which the code below
         // treats as 765 bytes.
         uint num5 = ReedSolomonCodec.PrimaryCodec.MessageLength * 3;
         uint num6 = (uint) headerWriter.BaseStream.Length;
         // Rounds header plus payload up to 8 bytes with twister padding; e.g., 32 header bytes
         // plus a 150-byte payload make 182, padded by 2 to 184.
         uint num7 = (uint) ((num6 + 8u - 1u) & -8);
         uint num8 = num7 - num6;
         WritePadding(memoryStream3, num8);
         // The padded block is repeated as many whole times as fit in num5 bytes, and the
         // remainder up to num5 is twister padding.
         uint num9 = num5 / num7;
         for (long i = 1L; i < num9; i++)
         {
            memoryStream3.Write(memoryStream3.GetBuffer(), 0, (int) num7);
         }

         uint count = num5 - (uint) memoryStream3.Length;
         WritePadding(memoryStream3, count);
         // The interleaved codewords fill bytes 0 to 764 of the block; the other 259 bytes are
         // twister padding, giving 1024.
         byte[] array = new byte[1024];
         fixed (byte* pbuf = memoryStream3.GetBuffer())
         {
            fixed (byte* ptr2 = array)
            {
               byte* buf = ptr2;
               EncodeInterleaved(ptr2, pbuf, (int) num5, ReedSolomonCodec.PrimaryCodec);
               buf += 765;
               CopyPadding(buf, 259u);
            }
         }

         MemoryStream headerStream = new MemoryStream(array, writable: true);
         // The last 40 bytes are overwritten with the key block; the check confirms the buffer
         // stayed at 1024 bytes.
         headerStream.Position = headerStream.Length - 40;
         keyBlock.WriteTo(headerStream);
         if (headerStream.Length != 1024)
         {
            throw new Exception();
         }

         // One copy goes at the end of the file, the other into the reserved slot right after the
         // 128-byte file header.
         stream.Write(array, 0, array.Length);
         stream.Position = 128L;
         stream.Write(array, 0, array.Length);
      }

      /// <summary>
      /// Saves the file header.
      /// </summary>
      private void WriteFileHeader()
      {
         DwgBinaryStream writer = DwgBinaryStream.Create(stream, version, encoding);
         // Fills exactly 128 bytes: 6 + 5 + 1 + 1 + 4 + 1 + 1 + 2 + 3 + 4 * 6 = 48 bytes of
         // fields, then 80 zero bytes.
         stream.Position = 0L;
         // Only the first 6 bytes of the version string are written, so it must encode to at least
         // 6 ASCII bytes.
         stream.Write(global::QUAVIRA.Text.Encodings.Ascii.GetBytes(model.Header.AcadVersionString), 0, 6);
         stream.Write(new byte[5], 0, 5);
         stream.WriteByte((byte) model.Header.AcadMaintenanceVersion);
         stream.WriteByte(3);
         // Page Size fields hold positions relative to the header block end, so adding
         // HeaderLength gives the file offset of the preview's first page; preview, summary and
         // info must each have at least one page.
         writer.WriteUInt32((uint) previewSection.Pages[0].Size + HeaderLength);
         // Writes the Dxf32 version code whatever the model's version is.
         stream.WriteByte((byte) (short) DwgUtilities.ToDwgVersion(DxfVersion.Dxf32));
         stream.WriteByte(0);
         // The code page is stored as an index from CodePageTable, not as the raw code page value.
         ushort value = CodePageTable.GetCodePageIndex(model.Header.DrawingCodePage);
         writer.WriteUInt16(value);
         stream.Write(new byte[3], 0, 3);
         writer.WriteInt32((int) model.SecurityFlags);
         writer.WriteInt32(0);
         writer.WriteUInt32((uint) summarySection.Pages[0].Size + HeaderLength);
         writer.WriteUInt32(0u);
         writer.WriteInt32(SmallPageSize);
         writer.WriteUInt32((uint) infoSection.Pages[0].Size + HeaderLength);
         for (int i = 0; i < 80; i++)
         {
            stream.WriteByte(0);
         }
      }

      /// <summary>
      /// Saves the <see cref="FileLayout"/>'s values into writer.
      /// </summary>
      /// <param name="writer"></param>
      private void WriteLayout(DwgBinaryStream writer)
      {
         // Field order defines the record format; the final zero slot is replaced by the record's
         // CRC-64 in WriteEncodedLayout.
         writer.WriteUInt64(layout.PrimaryHeaderSize);
         writer.WriteUInt64(layout.SecondaryHeaderSize);
         writer.WriteUInt64(layout.PageCountLimit);
         writer.WriteUInt64(layout.PageGapCount);
         writer.WriteUInt64(layout.SectionAlignment);
         writer.WriteUInt64(layout.DataOffset);
         writer.WriteUInt64(layout.DataLength);
         writer.WriteUInt64(layout.MaxRecordSize);
         writer.WriteUInt64(layout.TableOffset);
         writer.WriteUInt64(layout.IndexOffset);
         writer.WriteUInt64(layout.IndexLength);
         writer.WriteUInt64(layout.ClassOffset);
         writer.WriteUInt64(layout.ClassLength);
         writer.WriteUInt64(layout.ObjectOffset);
         writer.WriteUInt64(layout.FlagsWordA);
         writer.WriteUInt64(layout.FlagsWordB);
         writer.WriteUInt64(layout.RecordTypeMask);
         writer.WriteUInt64(layout.RecordTypeLimit);
         writer.WriteUInt64(layout.RecordVersion);
         writer.WriteUInt64(layout.RecordRevision);
         writer.WriteUInt64(layout.CompressedOffset);
         writer.WriteUInt64(layout.CompressedLength);
         writer.WriteUInt64(layout.DecompressedLength);
         writer.WriteUInt64(layout.TrailerOffset);
         writer.WriteUInt64(layout.StreamOffset);
         writer.WriteUInt64(layout.StreamLength);
         writer.WriteUInt64(layout.PageSize);
         writer.WriteUInt64(layout.PageTotal);
         writer.WriteUInt64(layout.SectionSize);
         writer.WriteUInt64(layout.SectionLimit);
         writer.WriteUInt64(layout.SectionCount);
         writer.WriteUInt64(layout.HeaderPadding);
         writer.WriteUInt64(layout.TrailerPadding);
         writer.WriteUInt64(0uL);
      }

      /// <summary>
      /// Saves the summary information section.
      /// </summary>
      private void WriteSummaryInfo()
      {
         SummaryInfo summaryInfo = model.SummaryInfo;
         // The summary information goes into its section's memory stream; it reaches the output
         // only in WriteSection.
         DwgBinaryStream writer = DwgBinaryStream.Create(summarySection.Stream, version, encoding);
         SummaryInfoWriter.WriteSummaryInfo(writer, summaryInfo);
      }

      /// <summary>
      /// Saves the section written by the <see cref="DwgFileHeaderWriter"/>.
      /// </summary>
      private void WriteFileHeaderData()
      {
         MemoryStream data = fileHeaderDataSection.Stream;
         // DwgFileHeaderWriter fills the section's memory stream using the drawing's text
         // encoding.
         DwgFileHeaderWriter fileHeaderWriter = new DwgFileHeaderWriter(data, model, encoding);
         fileHeaderWriter.WriteHeader();
      }

      /// <summary>
      /// Saves the section written by the <see cref="DwgHeaderWriter"/>.
      /// </summary>
      private void WriteDwgHeader()
      {
         MemoryStream data = dwgHeaderSection.Stream;
         // DwgHeaderWriter fills the section's memory stream from the model.
         DwgHeaderWriter dwgHeaderWriter = new DwgHeaderWriter(data, model);
         dwgHeaderWriter.WriteHeader();
      }

      /// <summary>
      /// Saves the classes section.
      /// </summary>
      private void WriteClasses()
      {
         MemoryStream data = classesSection.Stream;
         // ClassSectionWriter fills the section's memory stream from the model.
         ClassSectionWriter classWriter = new ClassSectionWriter(data, model);
         classWriter.WriteFile();
      }

      /// <summary>
      /// Saves the preview image section.
      /// </summary>
      private void WritePreview()
      {
         // The image is written as BMP; with no preview the page size falls back to 1024.
         thumbnailWriter = new ThumbnailWriter(previewSection.Stream, model);
         thumbnailWriter.WriteImage(model.Preview, System.Drawing.Imaging.ImageFormat.Bmp);
         if (model.Preview == null)
         {
            previewSection.PageSize = 1024u;
         }
         else
         {
            previewSection.PageSize = (ulong) thumbnailWriter.BaseStream.Length;
            // Pads the page size up to a multiple of 32: a 1000-byte image gives 32 - 1000 % 32 =
            // 24, so 1024; a 1024-byte image gives 32, reset to 0 so it stays 1024.
            int num = 32;
            int num2 = num - (int) previewSection.PageSize % num;
            if (num2 == num)
            {
               num2 = 0;
            }

            previewSection.PageSize += (uint) num2;
         }

         // Uncompressed, and with encoding 1 the bytes are copied unchanged to the start of each
         // page, so positions inside the image follow from the page's file position.
         previewSection.IsCompressed = false;
      }

      /// <summary>
      /// Saves the application info data section.
      /// </summary>
      private void WriteModelData()
      {
         MemoryStream data = infoSection.Stream;
         DwgBinaryStream writer = DwgBinaryStream.Create(data, version, encoding);
         // Serializes a newly created AppInfo, not one taken from the model, through
         // DwgUtilities.SaveModel.
         DwgUtilities.SaveModel(new AppInfo(), data, encoding);
      }

      /// <summary>
      /// Saves the application info values.
      /// </summary>
      public static void WriteAppInfoData(AppInfo appInfo, DwgBinaryStream writer)
      {
         // Field order is the record format; each checksum array is written at its full length and
         // strings carry 16-bit length prefixes.
         writer.WriteUInt32(appInfo.ClassVersion);
         writer.WriteInt16PrefixedString(appInfo.Name);
         writer.WriteUInt32(appInfo.Unknown);
         writer.WriteBytes(appInfo.VersionChecksum, 0, appInfo.VersionChecksum.Length);
         writer.WriteInt16PrefixedString(appInfo.Version);
         writer.WriteBytes(appInfo.CommentChecksum, 0, appInfo.CommentChecksum.Length);
         writer.WriteInt16PrefixedString(appInfo.Comment);
         writer.WriteBytes(appInfo.ProductChecksum, 0, appInfo.ProductChecksum.Length);
         writer.WriteInt16PrefixedString(appInfo.Product);
      }

      /// <summary>
      /// Saves the file dependencies section.
      /// </summary>
      private void WriteFileDependencies()
      {
         // Page size is recomputed: 256 bytes, or 128 per dependency when there is more than one
         // (e.g., 5 give 640).
         dependenciesSection.PageSize = 256u;
         FileDependencyCollection fileDependencyCollection = model.FileDependencies;
         if (fileDependencyCollection.Count > 1)
         {
            dependenciesSection.PageSize = (ulong) (128 * fileDependencyCollection.Count);
         }

         DwgBinaryStream writer = DwgBinaryStream.Create(dependenciesSection.Stream, version, encoding);
         // Builds the distinct feature names in first-seen order; each dependency later refers to
         // its name by index. Example: features A, B, A give the list [A, B], and the third
         // dependency writes index 0.
         List<string> list = new List<string>();
         foreach (FileDependency.Key key in fileDependencyCollection.Keys)
         {
            if (!list.Contains(key.FeatureName))
            {
               list.Add(key.FeatureName);
            }
         }

         writer.WriteInt32(list.Count);
         foreach (string item in list)
         {
            writer.WriteInt32PrefixedString(item);
         }

         // The dependency count is written after the name table, then one record per dependency in
         // key order.
         writer.WriteInt32(fileDependencyCollection.Count);
         DateTime dateTime = new DateTime(1980, 1, 1);
         foreach (FileDependency.Key key2 in fileDependencyCollection.Keys)
         {
            FileDependency fileDependency = fileDependencyCollection[key2];
            // For the matching feature name, size and time stamp are refreshed from the file found
            // through font loaders near the model's file, updating the model's dependency object
            // in place; if no loader or file info is found, the stored values are kept.
            if (fileDependency.FeatureName == StringLookup.GetString(91139))
            {
               List<IFontFileLoader> list2 = new List<IFontFileLoader>();
               FontFileLocator.AddDirectoryFontLoaders(model.Filename, list2);
               // The callback ignores every notification from the search.
               IFontFileLoader fontFileLoader = DxfTextStyle.FindFontLoader(list2, fileDependency.FullFilename, (IFontFileLoader _, string _, bool _) => { });
               if (fontFileLoader != null)
               {
                  FileInfo fileInfo = fontFileLoader.GetFileInfo(fileDependency.FullFilename);
                  if (fileInfo != null)
                  {
                     fileDependency.TimeStamp = fileInfo.LastWriteTime;
                     fileDependency.FileSize = (int) fileInfo.Length;
                  }
               }
            }

            writer.WriteInt32PrefixedString(fileDependency.FullFilename);
            writer.WriteInt32PrefixedString(fileDependency.FoundPath);
            writer.WriteInt32PrefixedString(fileDependency.FingerPrintGuid);
            writer.WriteInt32PrefixedString(fileDependency.VersionGuid);
            writer.WriteInt32(list.IndexOf(fileDependency.FeatureName));
            // The time stamp is written as whole seconds since the epoch built above, truncated to
            // a 32-bit int.
            TimeSpan timeSpan = fileDependency.TimeStamp - dateTime;
            writer.WriteInt32((int) timeSpan.TotalSeconds);
            writer.WriteInt32(fileDependency.FileSize);
            // The flag is stored as a 16-bit 1 or 0.
            writer.WriteInt16((short) (fileDependency.AffectsGraphics ? 1 : 0));
            writer.WriteInt32(fileDependency.References.Count);
         }
      }

      /// <summary>
      /// Saves the revision history section.
      /// </summary>
      private void WriteRevisionHistory()
      {
         DwgBinaryStream writer = DwgBinaryStream.Create(revisionSection.Stream, version, encoding);
         // Fixed content of four 32-bit values, independent of the model.
         writer.WriteUInt32(0u);
         writer.WriteUInt32(0u);
         writer.WriteUInt32(1u);
         writer.WriteUInt32(0u);
      }

      /// <summary>
      /// Saves the document and collects the handle offsets.
      /// </summary>
      private void WriteEntities()
      {
         DwgEntityWriter entityWriter = new DwgEntityWriter(context, entitiesSection.Stream);
         entityWriter.WriteDocument();
         // PendingRecords collected while writing objects feed WriteHeaderValues (their count) and
         // WriteHandleMap (their entries).
         handleOffsets = entityWriter.PendingRecords;
      }

      /// <summary>
      /// Saves the header values section.
      /// </summary>
      private void WriteHeaderValues()
      {
         MemoryStream data = headerValuesSection.Stream;
         DwgBinaryStream writer = DwgBinaryStream.Create(data, version, encoding);
         // Receives the number of handle offsets collected by WriteEntities.
         HeaderWriter.WriteHeaderValues(writer, model, (uint) handleOffsets.Count, 0u);
      }

      /// <summary>
      /// Saves the measurement units section.
      /// </summary>
      private void WriteMeasurementUnits()
      {
         MemoryStream data = unitsSection.Stream;
         DwgBinaryStream writer = DwgBinaryStream.Create(data, version, encoding);
         MeasurementUnitsWriter.WriteMeasurementUnits(writer, model);
      }

      /// <summary>
      /// Saves the handle map.
      /// </summary>
      private void WriteHandleMap()
      {
         MemoryStream data = handleMapSection.Stream;
         // Writes one entry per collected handle offset, so WriteEntities must have run first.
         HandleMapWriter handleMapWriter = new HandleMapWriter(data, model, handleOffsets, 0);
         handleMapWriter.WriteEntries();
      }

      /// <summary>
      /// Makes the section map.
      /// </summary>
      private void WriteSectionMap()
      {
         MemoryStream memoryStream = new MemoryStream();
         DwgBinaryStream writer = DwgBinaryStream.Create(memoryStream, version, encoding);
         // Only sections with a non-zero Offset (the data length set by WriteSection) are
         // described, so empty sections are left out.
         foreach (Section item in sections)
         {
            if (item.Offset != 0)
            {
               WriteSectionDescriptor(item, writer);
            }
         }

         // Dxf21 output gets an extra descriptor with no data and no pages, using 63488-byte pages
         // and encoding 4.
         if (version == DxfVersion.Dxf21)
         {
            Section section = new Section();
            section.DecompressedSize = 0u;
            section.PageSize = 63488u;
            section.CompressedSize = 0u;
            section.Encoding = 4u;
            WriteSectionDescriptor(section, writer);
         }

         Dwg2007Header section2 = new Dwg2007Header();
         ulong size = ChecksumUtil.ComputeBufferLength((ulong) memoryStream.Length);
         // Seeded with layout.SectionSize, which still holds its constructor value here.
         EncodeSystemSection(section2, memoryStream, layout.SectionSize, size, out var encoded);
         Dwg2007Header copy = (Dwg2007Header) section2.Clone();
         // Both copies become consecutive pages; their page numbers go to StreamOffset and
         // TrailerOffset below.
         WritePageData(section2, encoded, 0, encoded.Length);
         WritePageData(copy, encoded, 0, encoded.Length);
         // Repetition count, lengths and checksums from the encoding are recorded in the layout.
         layout.PageTotal = section2.Position2;
         layout.DecompressedLength = section2.DataOffset;
         layout.StreamLength = section2.DataSize;
         layout.PageSize = section2.Capacity;
         layout.CompressedLength = section2.Sequence;
         layout.StreamOffset = (ulong)section2.Offset;
         layout.TrailerOffset = (ulong)copy.Offset;
      }

      /// <summary>
      /// Saves a section descriptor into writer.
      /// </summary>
      /// <param name="section"></param>
      /// <param name="writer"></param>
      private void WriteSectionDescriptor(Section section, DwgBinaryStream writer)
      {
         writer.WriteUInt64(section.Offset);
         writer.WriteUInt64(section.PageSize);
         writer.WriteUInt64(section.CompressedSize);
         writer.WriteUInt64(section.DecompressedSize);
         // Name length is the UTF-16 byte count including a two-byte terminator: "AB" gives (2 +
         // 1) << 1 = 6; an empty name writes 0 and no name bytes.
         ulong num = (ulong) section.Name.Length;
         if (num > 0)
         {
            num = (num + 1) << 1;
         }

         writer.WriteUInt64(num);
         writer.WriteUInt64(section.Checksum);
         writer.WriteUInt64(section.Encoding);
         writer.WriteUInt64(section.PageCount);
         if (num > 0)
         {
            byte[] bytes = Encoding.Unicode.GetBytes(section.Name);
            writer.BaseStream.Write(bytes, 0, bytes.Length);
            writer.WriteByte(0);
            writer.WriteByte(0);
         }

         // Each page entry is 7 values: offset within the section data, page size, page number,
         // raw length, stored length, Adler-32 and CRC-64.
         foreach (ChecksumState item in section.Pages)
         {
            writer.WriteUInt64(item.Word1);
            writer.WriteUInt64(item.Word0);
            writer.WriteInt64(item.Offset);
            writer.WriteUInt64(item.Word2);
            writer.WriteUInt64(item.Word3);
            writer.WriteUInt64(item.Word4);
            writer.WriteUInt64(item.Word5);
         }
      }

      /// <summary>
      /// Saves the page map's content.
      /// </summary>
      private void WritePageMap()
      {
            // pageMap is pages[0], the first block after the header block, so its relative
            // position is 0.
            pageMap.Size = 0u;
         // Sized for the current page list, which now includes both reserved slots and both
         // section map copies.
         ulong num = GetPageMapSize(pages.Count);
         // Numbers after the existing pages; e.g., 40 pages give 43 and 44 to the two page map
         // slots.
         long num2 = pages.Count + 1 + 2;
         // When the map fits in 1024 bytes, the slots are renumbered and their positions recorded
         // in the layout. Otherwise their numbers are negated and two records are appended for
         // positions past the current output, the second num bytes after the first.
         if (num <= 1024)
         {
            pages[0].Offset = num2++;
            pages[1].Offset = num2;
            layout.TableOffset = (ulong) pages[0].Offset;
            layout.MaxRecordSize = pages[0].Size;
            layout.DataLength = (ulong) pages[1].Offset;
            layout.DataOffset = pages[1].Size;
         }
         else
         {
            pages[0].Offset = -(num2++);
            pages[1].Offset = -(num2++);
            uint num3 = (uint) (stream.Position - HeaderLength);
            Dwg2007Header item = new Dwg2007Header();
                item.Offset = num2++;
                item.Size = num3 - HeaderLength;
            pages.Add(item);
            Dwg2007Header item2 = new Dwg2007Header();
                item2.Offset = num2;
                item2.Size = num3 + num - HeaderLength;
            pages.Add(item2);
         }

         // ObjectOffset becomes the highest page number listed and ClassLength the number of
         // records.
         layout.ObjectOffset = 0u;
         layout.ClassLength = (uint) pages.Count;
         layout.MaxRecordSize = pageMap.Size;
         MemoryStream memoryStream = new MemoryStream();
         DwgBinaryStream writer = DwgBinaryStream.Create(memoryStream, version, encoding);
         // Each entry is 16 bytes, stored length then page number, matching the 16 bytes per page
         // in GetPageMapSize.
         foreach (Dwg2007.ObjectRecord page in pages)
         {
            if (page != null)
            {
               writer.WriteInt64(page.Position);
               writer.WriteInt64(page.Offset);
               if (page.Offset > (long) layout.ObjectOffset)
               {
                  layout.ObjectOffset = (ulong) page.Offset;
               }
            }
         }

         // Seeded with layout.SectionAlignment, still unencoded at this point.
         EncodeSystemSection(pageMap, memoryStream, layout.SectionAlignment, num, out var encoded);
         pageMap.Position = encoded.Length;
         // The copy takes the map's values but keeps its own page number.
         long offset = pageMapCopy.Offset;
         pageMapCopy.CopyFrom(pageMap);
            pageMapCopy.Offset = offset;
            pageMapCopy.Size = 1024;
         // Overwrites both reserved slots at the relative positions held in MaxRecordSize and
         // DataOffset.
         stream.Position = (long) layout.MaxRecordSize + HeaderLength;
         stream.Write(encoded, 0, encoded.Length);
         stream.Position = (long) layout.DataOffset + HeaderLength;
         stream.Write(encoded, 0, encoded.Length);
         // Repetition count, lengths and checksums of the encoded map go into the layout.
         layout.PageGapCount = pageMap.Position2;
         layout.IndexLength = pageMap.DataOffset;
         layout.ClassOffset = pageMap.DataSize;
         layout.PageCountLimit = pageMap.Capacity;
         layout.RecordTypeMask = pageMap.Sequence;
      }

      /// <summary>
      /// Calculates the total size of the page map when it is packed into a
      /// buffer.
      /// </summary>
      /// <param name="pageCount"></param>
      /// <returns></returns>
      private ulong GetPageMapSize(int pageCount)
      {
         // 16 bytes per page entry plus room for five more entries, then rounded by
         // ChecksumUtil.ComputeBufferLength; e.g., 10 pages give 15 * 16 = 240 bytes before
         // rounding.
         ulong length = (ulong) (pageCount + 5) * 16;
         return ChecksumUtil.ComputeBufferLength(length);
      }

      /// <summary>
      /// Compresses and encodes data into a buffer of the given size.
      /// </summary>
      /// <param name="section"></param>
      /// <param name="data"></param>
      /// <param name="seed"></param>
      /// <param name="size"></param>
      /// <param name="encoded"></param>
      private unsafe void EncodeSystemSection(Dwg2007Header section, MemoryStream data, ulong seed, ulong size, out byte[] encoded)
      {
         // Records the seed and raw length, then a CRC-64 of the raw data mixed with the seed and
         // length.
         section.Length = seed;
         section.DataSize = (ulong) data.Length;
         MemoryStream memoryStream = data;
         section.Sequence = Crc64Base.Reflected.ComputeChecksum(memoryStream.GetBuffer(), 0u, (uint) memoryStream.Length, Crc64Base.MixPrimary(seed, (uint) data.Length));
         memoryStream = new MemoryStream();
         // The compressed form is kept only when shorter; otherwise the raw stream itself is used.
         Lz77Compressor compressor = new Lz77Compressor();
         compressor.CompressRange(data.GetBuffer(), 0, (int) data.Length, memoryStream);
         if (memoryStream.Length >= data.Length)
         {
            memoryStream = data;
         }

         // DataOffset holds the stored length and Capacity its CRC-64.
         section.DataOffset = (ulong) memoryStream.Length;
         section.Capacity = Crc64Base.Reflected.ComputeChecksum(memoryStream.GetBuffer(), 0u, (uint) memoryStream.Length, Crc64Base.MixPrimary(seed, (uint) memoryStream.Length));
         // Zero-padded to a multiple of 8; e.g., 300 bytes become 304.
         ulong num = (ulong) ((memoryStream.Length + 8 - 1) & -8);
         int num2 = (int) ((long) num - memoryStream.Length);
         for (int i = 0; i < num2; i++)
         {
            memoryStream.WriteByte(0);
         }

         // num3 is the number of 255-byte codewords that fit in size, and num4 their total message
         // capacity. The padded data appears Position2 times in all to fill that capacity.
         ulong num3 = size / 255uL;
         ulong num4 = num3 * ReedSolomonCodec.PrimaryCodec.MessageLength;
         section.Position2 = num4 / num;
         for (int i = 1; i < (int) section.Position2; i++)
         {
            memoryStream.Write(memoryStream.GetBuffer(), 0, (int) num);
         }

         // The output is exactly size bytes; the check at the end throws if the pointer arithmetic
         // disagrees.
         encoded = new byte[size];
         fixed (byte* pbuf = memoryStream.GetBuffer())
         {
            fixed (byte* ptr2 = encoded)
            {
               byte* ptr = ptr2;
               // Codewords are counted as 255 bytes each; unused codewords up to num3 are
               // zero-filled and the last size - num3 * 255 bytes are twister padding. Example:
               // size 1024 gives 4 codewords (1020 bytes) and 4 padding bytes.
               uint num5 = (uint) (EncodeInterleaved(ptr2, pbuf, (int) memoryStream.Length, ReedSolomonCodec.PrimaryCodec) * 255);
               ptr += num5;
               uint num6 = (uint) ((int) num3 * 255);
               uint num7 = (uint) ((int) num6 - (int) num5);
               for (long i = 0L; (long) i < (long) (ulong) num7; i++)
               {
                  *ptr++ = 0;
               }

               uint num8 = (uint) ((int) size - (int) num6);
               CopyPadding(ptr, num8);
               ptr += num8;
               if (ptr - ptr2 != (long) size)
               {
                  throw new Exception();
               }
            }
         }
      }

      /// <summary>
      /// Saves section into the output.
      /// </summary>
      /// <param name="section"></param>
      private void WriteSection(Section section)
      {
         // Offset first holds the section's data length, which WriteSectionMap uses to skip empty
         // sections.
         section.Offset = (ulong) section.Stream.Length;
         // Full pages first, then one partial page for the remainder. Example: 100000 bytes with
         // 63488-byte pages give one full page and a 36512-byte page, so PageCount 2.
         ulong num = (ulong) section.Stream.Length / section.PageSize;
         // GetBuffer returns the underlying array, which may be longer than the data; only Length
         // bytes are read, and the array remains usable after the stream is disposed.
         byte[] buffer = section.Stream.GetBuffer();
         section.Stream.Dispose();
         section.Stream = null;
         ulong num2 = 0uL;
         for (int i = 0; i < (long) (ulong) num; i++)
         {
            WritePage(section, buffer, num2, section.PageSize);
            num2 += section.PageSize;
         }

         ulong num3 = section.Offset % section.PageSize;
         if (num3 > 0)
         {
            WritePage(section, buffer, num2, num3);
            num++;
         }

         section.PageCount = num;
      }

      /// <summary>
      /// Saves a page of a section.
      /// </summary>
      /// <param name="section"></param>
      /// <param name="buffer"></param>
      /// <param name="offset"></param>
      /// <param name="count"></param>
      private unsafe void WritePage(Section section, byte[] buffer, ulong offset, ulong count)
      {
         // Word0 page size, Word1 offset within the section data, Word2 raw length, Word4 Adler-32
         // of the raw bytes seeded with checksumSeed.
         ChecksumState page = new ChecksumState();
         page.Word0 = section.PageSize;
         page.Word1 = offset;
         page.Word2 = count;
         page.Word4 = ChecksumUtil.ComputeAdler32(checksumSeed, buffer, (uint) offset, (uint) count);
         ReedSolomonCodec codec = ReedSolomonCodec.SecondaryCodec;
         MemoryStream memoryStream = new MemoryStream();
         // Compressed sections keep the LZ77 output only when it is smaller than the raw page;
         // otherwise the raw bytes are stored.
         if (section.IsCompressed)
         {
            Lz77Compressor compressor = new Lz77Compressor();
            compressor.CompressRange(buffer, (int) offset, (int) count, memoryStream);
            if (memoryStream.Length >= (int) count)
            {
               memoryStream = new MemoryStream();
               memoryStream.Write(buffer, (int) offset, (int) count);
            }
         }
         else
         {
            memoryStream.Write(buffer, (int) offset, (int) count);
         }

         // Word3 is the stored length and Word5 a CRC-64 of the stored bytes.
         page.Word3 = (ulong) memoryStream.Length;
         page.Word5 = Crc64Base.Reflected.ComputeChecksum(memoryStream.GetBuffer(), 0u, (uint) memoryStream.Length, Crc64Base.MixPrimary(checksumSeed, (uint) memoryStream.Length));
         // num is the stored length rounded up to 8 and num2 the number of codec messages covering
         // it; e.g., 1001 bytes round to 1008.
         ulong num = (ulong) ((memoryStream.Length + 8 - 1) & -8);
         int num2 = (int) ((num + codec.MessageLength - 1) / codec.MessageLength);
         byte[] array = null;
         // Encoding 4: the zero-padded data is spread over num2 interleaved codewords, num2 *
         // CodeLength bytes.
         if (section.Encoding == 4)
         {
            array = new byte[(long) num2 * (long) codec.CodeLength];
            int num3 = (int) ((long) num - memoryStream.Length);
            for (int i = 0; i < num3; i++)
            {
               memoryStream.WriteByte(0);
            }

            fixed (byte* ptr = array)
            {
               fixed (byte* pbuf = memoryStream.GetBuffer())
               {
                  EncodeInterleaved(ptr, pbuf, (int) memoryStream.Length, codec);
               }
            }
         }
         else if (section.Encoding == 1)
         {
            // Encoding 1: the data bytes stay contiguous, followed by num2 parity blocks of
            // CodeLength - MessageLength bytes each.
            uint num4 = (uint) ((int) num - memoryStream.Length);
            for (uint num5 = 0u; num5 < num4; num5++)
            {
               memoryStream.WriteByte(0);
            }

            array = new byte[(ulong) ((long) num + (long) num2 * (long) (codec.CodeLength - codec.MessageLength))];
            fixed (byte* ptr2 = array)
            {
               fixed (byte* pbuf2 = memoryStream.GetBuffer())
               {
                  EncodeSequential(ptr2, ptr2 + num, pbuf2, (int) memoryStream.Length, codec);
               }
            }
         }
         else
         {
            throw new Exception();
         }

         // Appends the encoded page to the output; WritePageData assigns its page number and
         // position.
         WritePageData(page, array, 0, array.Length);
         if (page.Offset > 0)
         {
            section.PageCount++;
         }

         section.Pages.Add(page);
      }

      /// <summary>
      /// Saves buffer into the output and registers it with page.
      /// </summary>
      /// <param name="page"></param>
      /// <param name="buf"></param>
      /// <param name="offset"></param>
      /// <param name="count"></param>
      /// <exception cref="T:System.Exception"></exception>
      private void WritePageData(Dwg2007.ObjectRecord page, byte[] buf, int offset, int count)
      {
         // Every block starts on a 32-byte boundary; the 1152-byte header block and the padding
         // after each block keep this true.
         if (stream.Position % 32 != 0)
         {
            throw new Exception();
         }

         long position = stream.Position;
         // Page numbers are 1-based in write order; Size holds the position relative to the end of
         // the header block.
         page.Offset = pages.Count + 1;
         page.Size = (ulong) (position - HeaderLength);
         stream.Write(buf, offset, count);
         // Pads to a multiple of 32 with twister bytes: 100 bytes get 28 padding bytes, ending at
         // 128. Position then holds the bytes written including padding.
         uint count2 = ((uint) ((count + 32 - 1) & -32) - (uint) count);
         WritePadding(stream, count2);
         page.Position = stream.Position - position;
         pages.Add(page);
      }

      /// <summary>
      /// Copies count bytes of the <see cref="twister"/> values to the
      /// destination.
      /// </summary>
      /// <param name="destination"></param>
      /// <param name="count"></param>
      private unsafe void CopyPadding(byte* destination, uint count)
      {
         // Copies from the start of twister.Bytes each time, so every padding run repeats the same
         // prefix; count must stay within that array, as the pointer copy has no bounds check.
         fixed (byte* ptr = twister.Bytes)
         {
            byte* ptr2 = ptr;
            for (long i = 0L; (long) i < (long) (ulong) count; i++)
            {
               *destination++ = *ptr2++;
            }
         }
      }

      /// <summary>
      /// Writes count bytes of the <see cref="twister"/> values to output.
      /// </summary>
      private unsafe void WritePadding(Stream output, uint count)
      {
         // Like CopyPadding, always starts at the first twister byte and writes byte by byte to
         // the stream.
         fixed (byte* ptr = twister.Bytes)
         {
            byte* ptr2 = ptr;
            for (long i = 0L; (long) i < (long) (ulong) count; i++)
            {
               output.WriteByte(*ptr2++);
            }
         }
      }

      /// <summary>
      /// Copies buffer to pageStart, and writes the error correction data of
      /// each block from pageEnd onwards.
      /// </summary>
      /// <param name="pageStart"></param>
      /// <param name="pageEnd"></param>
      /// <param name="buf"></param>
      /// <param name="count"></param>
      /// <param name="codec"></param>
      private unsafe void EncodeSequential(byte* pageStart, byte* pageEnd, byte* buf, int count, ReedSolomonCodec codec)
      {
         // The data is copied unchanged to pageStart; parity for each full message block follows
         // at pageEnd in order.
         byte* ptr = buf;
         for (int i = 0; i < count; i++)
         {
            *pageStart++ = *ptr++;
         }

         while (count >= (long) (ulong) codec.MessageLength)
         {
            WriteParity(ref pageEnd, buf, codec);
            count -= (int) codec.MessageLength;
            buf += codec.MessageLength;
         }

         // A final short block is completed with twister bytes in a temporary buffer only to
         // compute its parity; the filler does not enter the data area.
         if (count > 0)
         {
            fixed (byte* ptr2 = new byte[(int) codec.MessageLength])
            {
               byte* ptr3 = ptr2;
               int j;
               for (j = 0; j < count; j++)
               {
                  *ptr3++ = *buf++;
               }

               fixed (byte* ptr4 = twister.Bytes)
               {
                  byte* ptr5 = ptr4;
                  while (j++ < (long) (ulong) codec.MessageLength)
                  {
                     *ptr3++ = *ptr5++;
                  }
               }

               WriteParity(ref pageEnd, ptr2, codec);
            }
         }
      }

      /// <summary>
      /// Writes the error correction data of buffer at target, and moves the pointer
      /// past it.
      /// </summary>
      /// <param name="target"></param>
      /// <param name="buffer"></param>
      /// <param name="codec"></param>
      private unsafe void WriteParity(ref byte* target, byte* buffer, ReedSolomonCodec codec)
      {
         // Parity for one message goes to target, and target moves past its CodeLength -
         // MessageLength bytes.
         codec.ApplyErrorLocator(buffer, target);
         target += codec.CodeLength - codec.MessageLength;
      }

      /// <summary>
      /// Encodes one message of buffer and writes the codeword's bytes blockCount bytes apart
      /// from target on, so that the codewords of a page interleave.
      /// </summary>
      private unsafe void EncodeBlock(byte* target, byte* buffer, int blockCount, ReedSolomonCodec codec)
      {
         // Parity is computed into its own buffer; message byte i goes to target[i * blockCount]
         // and parity byte j to target[(MessageLength + j) * blockCount]. With EncodeInterleaved
         // advancing target by one per block, block 1 of 3 occupies positions 1, 4, 7 and so on.
         byte[] parity = new byte[codec.CodeLength - codec.MessageLength];
         fixed (byte* parityStart = parity)
         {
            codec.ApplyErrorLocator(buffer, parityStart);
         }
         for (int i = 0; i < codec.MessageLength; i++)
         {
            target[i * blockCount] = buffer[i];
         }
         for (int i = 0; i < parity.Length; i++)
         {
            target[(codec.MessageLength + i) * blockCount] = parity[i];
         }
      }

      /// <summary>
      /// Encodes buffer block by block into interleaved blocks starting at target.
      /// </summary>
      /// <param name="target"></param>
      /// <param name="buf"></param>
      /// <param name="count"></param>
      /// <param name="codec"></param>
      /// <returns>The number of blocks.</returns>
      private unsafe int EncodeInterleaved(byte* target, byte* buf, int count, ReedSolomonCodec codec)
      {
         // The block count is count divided by MessageLength, rounded up; target must hold that
         // many codewords.
         int num = (int) ((count + (long) (ulong) codec.MessageLength - 1) / (long) (ulong) codec.MessageLength);
         while (count >= (long) (ulong) codec.MessageLength)
         {
            EncodeBlock(target++, buf, num, codec);
            count -= (int) codec.MessageLength;
            buf += codec.MessageLength;
         }

         // A short last block is filled with twister bytes, which here become part of the written
         // codeword.
         if (count > 0)
         {
            fixed (byte* ptr = new byte[(int) codec.MessageLength])
            {
               byte* ptr2 = ptr;
               int j;
               for (j = 0; j < count; j++)
               {
                  *ptr2++ = *buf++;
               }

               fixed (byte* ptr3 = twister.Bytes)
               {
                  byte* ptr4 = ptr3;
                  while (j++ < (long) (ulong) codec.MessageLength)
                  {
                     *ptr2++ = *ptr4++;
                  }
               }

               EncodeBlock(target, ptr, num, codec);
            }
         }

         // Callers multiply this block count by the codeword length to find how many bytes were
         // written.
         return num;
      }
   }
}
