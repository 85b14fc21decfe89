/*
 * Writes a drawing model to a seekable stream in a paged DWG layout. WriteFile first reserves 256
 * bytes. RegisterSections then serializes each section into memory, and WriteSectionPages splits
 * it into fixed-size data pages, each with an encrypted 32-byte header and optional LZ77
 * compression. Every page written is numbered through pageRecords, and the section map and page
 * map are written last as compressed system pages that describe those sections and pages. Finally
 * WriteFileHeader appends an XOR-encrypted header block, seeks back to offset 0 and fills the
 * reserved 256 bytes with version bytes, section offsets and a second copy of that block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Dwg.Dwg2004;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg;
using Math = System.Math;

/// <summary>
/// Handles all writing of a file.
/// </summary>
internal class DwgWriter2
{
    /// <summary>
    /// The owning writer; its Model is cached in model, and it is passed on to DwgEntityWriter for
    /// the objects section.
    /// </summary>
    private DxfWriter2 writer;
    private DxfModel model;
    private DxfVersion version;
    private Stream stream;
    /// <summary>
    /// Text encoding taken from the drawing's code page; every DwgBinaryStream created here uses
    /// it.
    /// </summary>
    private Encoding encoding;

    /// <summary>
    /// Header values build up here: WriteFile sets the CRC, checksum and size fields, WritePageMap
    /// the map fields, and WriteFileHeader the section map address just before the block is
    /// serialized.
    /// </summary>
    private Dwg2004FileHeader fileHeader = new Dwg2004FileHeader();
    /// <summary>
    /// Built without a name, so the section map writes 64 zero bytes as its name. It is the only
    /// section whose EncodingFlag AssignSectionNumbers leaves untouched.
    /// </summary>
    private Dwg2004SectionInfo emptySection = new Dwg2004SectionInfo();
    private Dwg2004SectionInfo summaryInfoSection = new Dwg2004SectionInfo(StringLookup.GetString(90650));
    private Dwg2004SectionInfo auxHeaderSection = new Dwg2004SectionInfo(StringLookup.GetString(90633));
    private Dwg2004SectionInfo headerSection = new Dwg2004SectionInfo(StringLookup.GetString(91130));
    private Dwg2004SectionInfo classesSection = new Dwg2004SectionInfo(StringLookup.GetString(91118));
    private Dwg2004SectionInfo previewSection = new Dwg2004SectionInfo(StringLookup.GetString(91089));
    private Dwg2004SectionInfo appInfoSection = new Dwg2004SectionInfo(StringLookup.GetString(91076));
    private Dwg2004SectionInfo fileDependencySection = new Dwg2004SectionInfo(StringLookup.GetString(91063));
    private Dwg2004SectionInfo revisionHistorySection = new Dwg2004SectionInfo(StringLookup.GetString(91046));
    private Dwg2004SectionInfo objectsSection = new Dwg2004SectionInfo(StringLookup.GetString(91030));
    private Dwg2004SectionInfo objFreeSpaceSection = new Dwg2004SectionInfo(StringLookup.GetString(91013));
    private Dwg2004SectionInfo templateSection = new Dwg2004SectionInfo(StringLookup.GetString(90995));
    private Dwg2004SectionInfo handlesSection = new Dwg2004SectionInfo(StringLookup.GetString(90981));
    /// <summary>
    /// Sections in section-map order; this list order, not the order in which sections are written,
    /// decides each section's number.
    /// </summary>
    private List<Dwg2004SectionInfo> sections = new List<Dwg2004SectionInfo>();
    /// <summary>
    /// Every page written, in file order, plus one null placeholder added by WriteFile. A page's
    /// number is its index plus one, so the null also uses up a number.
    /// </summary>
    private List<Dwg2004RecordBase> pageRecords = new List<Dwg2004RecordBase>();
    /// <summary>
    /// Replaced by the list WriteObjects gets from DwgEntityWriter, then read by WriteObjFreeSpace
    /// and WriteHandles.
    /// </summary>
    private List<HandleOffset> handleOffsets = new List<HandleOffset>();

    /// <summary>
    /// Initializes the file manager.
    /// </summary>
    /// <param name="dwgApp"></param>
    /// <param name="stream"></param>
    public DwgWriter2(DxfWriter2 dwgApp, Stream stream)
    {
      // Seeking is required because WriteFileHeader rewinds to offset 0 to fill the reserved
      // header.
      if (!stream.CanSeek || !stream.CanWrite)
        throw new ArgumentException(StringLookup.GetString(90984));
      this.writer = dwgApp;
      this.model = dwgApp.Model;
      this.stream = stream;
      this.version = this.model.Header.AcadVersion;
      this.encoding = QUAVIRA.Text.Encodings.GetEncoding((int) this.model.Header.DrawingCodePage);
    }

    /// <summary>Get the model that is being written.</summary>
    public DxfModel Model => this.model;

    /// <summary>The DXF version.</summary>
    public DxfVersion Version => this.version;

    /// <summary>Get the encoding used.</summary>
    public Encoding Encoding => this.encoding;

    /// <summary>Gets the list of sections.</summary>
    public List<Dwg2004SectionInfo> Sections => this.sections;

    /// <summary>Perform all the writing.</summary>
    public void WriteFile()
    {
      // Reserves the 256-byte header region with zeros; WriteFileHeader overwrites it once every
      // page position is known.
      for (int index = 0; index < 256; ++index)
        this.stream.WriteByte((byte) 0);
      this.RegisterSections();
      // Worked numbers: with N data pages, the null makes Count N+1, so CrcValue and HeaderSize
      // become N+3 and ClaimsSize N+2. These equal the numbers AddPageRecord will give the section
      // map (N+2) and the page map (N+3).
      this.pageRecords.Add(null);
      this.fileHeader.CrcValue = (uint) (this.pageRecords.Count + 2);
      this.fileHeader.Checksum = 0U;
      this.fileHeader.HeaderSize = this.fileHeader.CrcValue;
      this.fileHeader.ClaimsSize = this.fileHeader.CrcValue - 1U;
      // Section map before page map: the page map lists the section map's record, and it takes the
      // final record number, which WritePageMap reads back as the last entry.
      this.WriteSectionMap();
      this.WritePageMap();
      this.WriteFileHeader();
      this.stream.Flush();
    }

    /// <summary>
    /// Registers and writes all sections. If a derived class overrides this method, it should call this method from the overriding
    /// method.
    /// </summary>
    protected virtual void RegisterSections()
    {
      // The empty section leads the list, and the file dependency section is listed only for
      // versions below Dxf32, so the list holds 13 or 12 sections.
      this.sections.Add(this.emptySection);
      if (this.version < DxfVersion.Dxf32)
        this.sections.Add(this.fileDependencySection);
      this.sections.Add(this.appInfoSection);
      this.sections.Add(this.previewSection);
      this.sections.Add(this.summaryInfoSection);
      this.sections.Add(this.revisionHistorySection);
      this.sections.Add(this.objectsSection);
      this.sections.Add(this.objFreeSpaceSection);
      this.sections.Add(this.templateSection);
      this.sections.Add(this.handlesSection);
      this.sections.Add(this.classesSection);
      this.sections.Add(this.auxHeaderSection);
      this.sections.Add(this.headerSection);
      // The page headers written below carry the section numbers, so they are assigned first.
      this.AssignSectionNumbers();
      // Write order differs from list order. WriteObjects must run before WriteObjFreeSpace and
      // WriteHandles because it fills handleOffsets, which both of them read.
      this.WriteEmptySection();
      this.WriteSummaryInfo();
      this.WritePreview();
      this.WriteAppInfo();
      if (this.version < DxfVersion.Dxf32)
        this.WriteFileDependencies();
      this.WriteRevisionHistory();
      this.WriteObjects();
      this.WriteObjFreeSpace();
      this.WriteTemplate();
      this.WriteHandles();
      this.WriteClasses();
      this.WriteAuxHeader();
      this.WriteHeaderSection();
    }

    /// <summary>
    /// Numbers sections by reverse list position, skipping index 0. With 13 sections the file
    /// dependency section gets 12 and the header section gets 1. Each data page header and each
    /// section map entry carries this value.
    /// </summary>
    private void AssignSectionNumbers()
    {
      for (int index = 1; index < this.sections.Count; ++index)
        this.sections[index].EncodingFlag = this.sections.Count - index;
    }

    /// <summary>
    /// Appends the encrypted block at the current end of file, then seeks to 0 and writes 48 bytes
    /// of version and offset fields, an 80-byte block, the 108-byte block again and 20 table bytes,
    /// ending exactly at 256. It reads Pages[0] of the preview, summary info and app info sections,
    /// so each of them needs at least one page.
    /// </summary>
    private void WriteFileHeader()
    {
      DwgBinaryStream binaryStream = DwgBinaryStream.Create(this.stream, this.version, this.encoding);
      // Set before the block is serialized, so the block records the position where its own
      // appended copy begins.
      this.fileHeader.SectionMapAddress = (ulong) this.stream.Position;
      MemoryStream fileHeaderStream = new MemoryStream();
      this.WriteEncryptedHeader(fileHeaderStream);
      this.stream.Write(fileHeaderStream.GetBuffer(), 0, (int) fileHeaderStream.Length);
      this.stream.Position = 0L;
      // Exactly 6 bytes are taken from the version string, so it must encode to at least 6 ASCII
      // bytes or Stream.Write throws.
      this.stream.Write(QUAVIRA.Text.Encodings.Ascii.GetBytes(this.model.Header.AcadVersionString), 0, 6);
      this.stream.Write(new byte[5], 0, 5);
      // A Dxf18 model with maintenance version 1 is rejected here, after the encrypted block has
      // already been appended to the stream.
      if (this.model.Header.AcadVersion == DxfVersion.Dxf18 && this.model.Header.AcadMaintenanceVersion == (short) 1)
        throw new DxfException(StringLookup.GetString(90929));
      this.stream.WriteByte((byte) this.model.Header.AcadMaintenanceVersion);
      this.stream.WriteByte((byte) 3);
      // Adding 32 skips the 32-byte header that WriteDataPageHeader puts at the start of each data
      // page, so the value points at the page's data; the summary and app info offsets below work
      // the same way.
      binaryStream.WriteUInt32((uint) this.previewSection.Pages[0].Offset + 32U /*0x20*/);
      // The version byte comes from Dxf32 whatever the model's own version is.
      this.stream.WriteByte((byte) (short) DwgUtilities.ToDwgVersion(DxfVersion.Dxf32));
      this.stream.WriteByte((byte) 0);
      binaryStream.WriteUInt16(CodePageTable.GetCodePageIndex(this.model.Header.DrawingCodePage));
      this.stream.Write(new byte[3], 0, 3);
      binaryStream.WriteInt32((int) this.model.SecurityFlags);
      binaryStream.WriteInt32(0);
      binaryStream.WriteUInt32((uint) this.summaryInfoSection.Pages[0].Offset + 32U /*0x20*/);
      binaryStream.WriteUInt32(0U);
      binaryStream.WriteInt32(128 /*0x80*/);
      binaryStream.WriteUInt32((uint) this.appInfoSection.Pages[0].Offset + 32U /*0x20*/);
      byte[] systemBuf = new byte[80 /*0x50*/];
      // Above Dxf27, five fixed bytes are set in this 80-byte block; otherwise the block stays all
      // zero.
      if (this.version > DxfVersion.Dxf27)
      {
        systemBuf[1] = (byte) 13;
        systemBuf[4] = (byte) 2;
        systemBuf[8] = (byte) 51 /*0x33*/;
        systemBuf[12] = (byte) 4;
        systemBuf[16 /*0x10*/] = (byte) 4;
      }
      this.stream.Write(systemBuf, 0, 80 /*0x50*/);
      this.stream.Write(fileHeaderStream.GetBuffer(), 0, (int) fileHeaderStream.Length);
      // Table index 236 matches the current file offset: 48 field bytes, 80 block bytes and the
      // 108-byte block bring the position to 236, and these 20 bytes reach 256.
      this.stream.Write(Dwg2004Utilities.randomTable, 236, 20);
    }

    /// <summary>
    /// Serializes the file header fields through a CRC-tracking stream into a block whose total
    /// length, 108 bytes, is also the value of the second int written, then XORs the block in
    /// place.
    /// </summary>
    private void WriteEncryptedHeader(MemoryStream stream)
    {
      CrcStream crcStream = new CrcStream(stream, 0U);
      DwgBinaryStream binaryStream = DwgBinaryStream.Create(crcStream, this.version, this.encoding);
      // Exactly 11 bytes of the looked-up string are written, followed by a zero byte, so the
      // string must encode to at least 11 bytes.
      byte[] bytes = StreamHelpers.Windows1252Encoding.GetBytes(StringLookup.GetString(91383));
      crcStream.Write(bytes, 0, 11);
      crcStream.WriteByte((byte) 0);
      binaryStream.WriteInt32(0);
      binaryStream.WriteInt32(108);
      binaryStream.WriteInt32(4);
      binaryStream.WriteInt32(this.fileHeader.PageCount);
      binaryStream.WriteInt32(this.fileHeader.SectionCount);
      binaryStream.WriteInt32(this.fileHeader.MaxPageNumber);
      binaryStream.WriteInt32(this.fileHeader.Version);
      binaryStream.WriteInt32(this.fileHeader.Flags);
      binaryStream.WriteUInt64(this.fileHeader.PageMapAddress);
      binaryStream.WriteUInt64(this.fileHeader.SectionMapAddress);
      binaryStream.WriteUInt32(this.fileHeader.PageMapSize);
      binaryStream.WriteUInt32(this.fileHeader.SectionMapSize);
      binaryStream.WriteInt32(32 /*0x20*/);
      binaryStream.WriteInt32(128 /*0x80*/);
      binaryStream.WriteInt32(64 /*0x40*/);
      binaryStream.WriteUInt32(this.fileHeader.HeaderSize);
      // The claims address is stored relative to the end of the 256-byte header region, as
      // PageMapAddress is in WritePageMap.
      binaryStream.WriteUInt64(this.fileHeader.ClaimsAddress - 256UL);
      binaryStream.WriteUInt32(this.fileHeader.ClaimsSize);
      binaryStream.WriteUInt32(this.fileHeader.CrcValue);
      binaryStream.WriteUInt32(this.fileHeader.Checksum);
      // A zero placeholder is written, the running CRC is read, and the position is rewound so the
      // CRC overwrites the placeholder; the block stays 108 bytes long.
      long position = crcStream.Position;
      binaryStream.WriteUInt32(0U);
      uint crc = crcStream.Crc;
      crcStream.Position = position;
      binaryStream.WriteUInt32(crc);
      crcStream.Flush();
      // Encryption covers the whole block, CRC included, so the CRC is computed over the plain
      // bytes.
      this.EncryptHeader(stream);
    }

    /// <summary>
    /// XORs each byte with the table byte at the same index, so the table must be at least as long
    /// as the block; applying it a second time restores the plain bytes.
    /// </summary>
    private void EncryptHeader(MemoryStream fileHeaderStream)
    {
      int length = (int) fileHeaderStream.Length;
      byte[] buffer = fileHeaderStream.GetBuffer();
      for (int index = 0; index < length; ++index)
        buffer[index] ^= Dwg2004Utilities.randomTable[index];
    }

    /// <summary>
    /// An empty buffer gives WriteSectionPages no full page and no remainder, so this section gets
    /// size 0 and no pages.
    /// </summary>
    private void WriteEmptySection()
    {
      MemoryStream ms = new MemoryStream();
      this.WriteSectionPages(this.emptySection, ms, true);
    }

    private void WriteSummaryInfo()
    {
      Dwg2004SectionInfo section = this.summaryInfoSection;
      MemoryStream ms = new MemoryStream();
      SummaryInfo summaryInfo = this.model.SummaryInfo;
      // Uses a 256-byte page size and uncompressed pages. WriteFileHeader needs a first page here,
      // so summary data shorter than 256 bytes must hold at least one nonzero byte.
      section.PageSize = 256 /*0x0100*/;
      SummaryInfoWriter.WriteSummaryInfo(DwgBinaryStream.Create(ms, this.version, this.encoding), summaryInfo);
      this.WriteSectionPages(this.summaryInfoSection, ms, false);
    }

    /// <summary>
    /// DwgFileHeaderWriter serializes into memory, and the result is stored as compressed pages.
    /// </summary>
    private void WriteAuxHeader()
    {
      MemoryStream ms = new MemoryStream();
      DwgFileHeaderWriter auxHeaderWriter = new DwgFileHeaderWriter(ms, this.model, this.encoding);
      auxHeaderWriter.WriteHeader();
      this.WriteSectionPages(this.auxHeaderSection, ms, true);
    }

    private void WriteHeaderSection()
    {
      MemoryStream ms = new MemoryStream();
      DwgHeaderWriter headerWriter = new DwgHeaderWriter(ms, this.model);
      headerWriter.WriteHeader();
      this.WriteSectionPages(this.headerSection, ms, true);
    }

    private void WriteClasses()
    {
      MemoryStream ms = new MemoryStream();
      ClassSectionWriter classesWriter = new ClassSectionWriter(ms, this.model);
      classesWriter.WriteFile();
      this.WriteSectionPages(this.classesSection, ms, true);
    }

    private void WritePreview()
    {
      MemoryStream ms = new MemoryStream();
      ThumbnailWriter thumbnailWriter = new ThumbnailWriter(ms, this.model);
      thumbnailWriter.WriteImage(this.model.Preview, System.Drawing.Imaging.ImageFormat.Bmp);
      // Offsets inside the image are computed from the current stream position plus the 32-byte
      // data page header.
      thumbnailWriter.FixOffsets(this.stream.Position + 32L /*0x20*/);
      // With no preview the page is a fixed 1024 bytes. Otherwise the page fits the image rounded
      // up to a multiple of 32: 1000 bytes leaves 1000 % 32 = 8, and adding 24 gives 1024. For
      // 1024 the gap works out to 32, is reset to 0, and the size stays 1024.
      if (this.model.Preview == null)
      {
        this.previewSection.PageSize = 1024 /*0x0400*/;
      }
      else
      {
        this.previewSection.PageSize = (int) thumbnailWriter.BaseStream.Length;
        int length = 32 /*0x20*/ - this.previewSection.PageSize % 32 /*0x20*/;
        if (length == 32 /*0x20*/)
          length = 0;
        this.previewSection.PageSize += length;
      }
      this.previewSection.CompressionType = 1;
      this.WriteSectionPages(this.previewSection, ms, false);
    }

    private void WriteAppInfo()
    {
      // A fresh AppInfo instance is serialized, not data from the model, into uncompressed
      // 128-byte pages.
      this.appInfoSection.PageSize = 128 /*0x80*/;
      MemoryStream ms = new MemoryStream();
      AppInfo appInfo = new AppInfo();
      DwgUtilities.SaveModel(appInfo, ms, this.encoding);
      this.WriteSectionPages(this.appInfoSection, ms, false);
    }

    /// <summary>Writes the application info fields.</summary>
    /// <param name="appInfo">The application info.</param>
    /// <param name="stream"></param>
    public static void WriteAppInfoFields(AppInfo appInfo, DwgBinaryStream stream)
    {
      // Writes four Int16-prefixed strings around one uint32, in this order: name, Unknown, a
      // looked-up fixed string, version and product.
      stream.WriteInt16PrefixedString(appInfo.Name);
      stream.WriteUInt32(appInfo.Unknown);
      stream.WriteInt16PrefixedString(StringLookup.GetString(91387));
      stream.WriteInt16PrefixedString(appInfo.Version);
      stream.WriteInt16PrefixedString(appInfo.Product);
    }

        private void WriteFileDependencies()
        {
            // Page size is 128 bytes per dependency but stays 128 for zero or one dependency;
            // three dependencies give 384.
            this.fileDependencySection.PageSize = 128 /*0x80*/;
            FileDependencyCollection dependencyCollection = this.model.FileDependencies;
            if (dependencyCollection.Count > 1)
                this.fileDependencySection.PageSize *= dependencyCollection.Count;
            this.fileDependencySection.Alignment = 2;
            MemoryStream ms = new MemoryStream();
            DwgBinaryStream stream = DwgBinaryStream.Create(ms, this.version, this.encoding);
            List<string> stringList = new List<string>();
            // Feature names are collected once each, in first-seen order; each dependency later
            // stores the index of its name in this list.
            foreach (FileDependency.Key key in dependencyCollection.Keys)
            {
                if (!stringList.Contains(key.FeatureName))
                    stringList.Add(key.FeatureName);
            }
            stream.WriteInt32(stringList.Count);
            foreach (string s in stringList)
                stream.WriteInt32PrefixedString(s);
            stream.WriteInt32(dependencyCollection.Count);
            // Timestamps are written as whole seconds after this fixed epoch, truncated by the int
            // cast; a time one day after it becomes 86400.
            DateTime dateTime = new DateTime(1980, 1, 1);
            foreach (FileDependency.Key key in dependencyCollection.Keys)
            {
                FileDependency fileDependency = dependencyCollection[key];
                // For a matching feature name, the file is located through font loaders built from
                // the model file's directory, and the time stamp and size on the model's
                // FileDependency are overwritten. If no loader or file info is found, the stored
                // values are written unchanged.
                if (fileDependency.FeatureName == StringLookup.GetString(91366))
                {
                    List<QUAVIRA.Drawing.IFontFileLoader> fileLoaders = new List<QUAVIRA.Drawing.IFontFileLoader>();
                    FontFileLocator.AddDirectoryFontLoaders(this.model.Filename, fileLoaders);
                    // The callback delegate is created once and cached in a static field, so later
                    // lookups reuse it.
                    QUAVIRA.Drawing.IFontFileLoader fontFileLoader = DxfTextStyle.FindFontLoader(fileLoaders, fileDependency.FullFilename, FontLoadHolder.FontLoadAction ?? (FontLoadHolder.FontLoadAction = new Action<QUAVIRA.Drawing.IFontFileLoader, string, bool>(FontLoadHolder.Instance.HandleFontLoad)));
                    if (fontFileLoader != null)
                    {
                        QUAVIRA.Drawing.FileInfo fileInfo = fontFileLoader.GetFileInfo(fileDependency.FullFilename);
                        if (fileInfo != null)
                        {
                            fileDependency.TimeStamp = fileInfo.LastWriteTime;
                            fileDependency.FileSize = (int)fileInfo.Length;
                        }
                    }
                }
                stream.WriteInt32PrefixedString(fileDependency.FullFilename);
                stream.WriteInt32PrefixedString(fileDependency.FoundPath);
                stream.WriteInt32PrefixedString(fileDependency.FingerPrintGuid);
                stream.WriteInt32PrefixedString(fileDependency.VersionGuid);
                // Index into the distinct name list, or -1 if the dependency's name is not in it.
                stream.WriteInt32(stringList.IndexOf(fileDependency.FeatureName));
                TimeSpan timeSpan = fileDependency.TimeStamp - dateTime;
                stream.WriteInt32((int)timeSpan.TotalSeconds);
                stream.WriteInt32(fileDependency.FileSize);
                // AffectsGraphics is stored as a 16-bit 0 or 1.
                stream.WriteInt16((short)(fileDependency.AffectsGraphics ? 1 : 0));
                // Only the number of references is written, not the references themselves.
                stream.WriteInt32(fileDependency.References.Count);
            }
            this.WriteSectionPages(this.fileDependencySection, ms, false);
        }

    private void WriteRevisionHistory()
    {
      // Three zero uint32 values, 12 bytes in all, make up this section's content.
      MemoryStream ms = new MemoryStream();
      DwgBinaryStream binaryStream = DwgBinaryStream.Create(ms, this.version, this.encoding);
      binaryStream.WriteUInt32(0U);
      binaryStream.WriteUInt32(0U);
      binaryStream.WriteUInt32(0U);
      this.WriteSectionPages(this.revisionHistorySection, ms, true);
    }

    private void WriteObjects()
    {
      MemoryStream ms = new MemoryStream();
      DwgEntityWriter entityWriter = new DwgEntityWriter(this.writer, ms);
      entityWriter.WriteDocument();
      // The pending handle offsets gathered while writing objects are kept for the free-space and
      // handle sections.
      this.handleOffsets = entityWriter.PendingRecords;
      this.WriteSectionPages(this.objectsSection, ms, true);
    }

    private void WriteObjFreeSpace()
    {
      MemoryStream ms = new MemoryStream();
      // Takes its handle count from WriteObjects; run earlier, it would write the count of an
      // empty list.
      HeaderWriter.WriteHeaderValues(DwgBinaryStream.Create(ms, this.version, this.encoding), this.model, (uint) this.handleOffsets.Count, 0U);
      this.WriteSectionPages(this.objFreeSpaceSection, ms, true);
    }

    private void WriteTemplate()
    {
      MemoryStream ms = new MemoryStream();
      MeasurementUnitsWriter.WriteMeasurementUnits(DwgBinaryStream.Create(ms, this.version, this.encoding), this.model);
      this.WriteSectionPages(this.templateSection, ms, true);
    }

    private void WriteHandles()
    {
      MemoryStream ms = new MemoryStream();
      // The handle map is built from the offsets that WriteObjects collected.
      new HandleMapWriter(ms, this.model, this.handleOffsets, 0).WriteEntries();
      this.WriteSectionPages(this.handlesSection, ms, true);
    }

    /// <summary>
    /// Builds the map in memory. For each section it writes the size, page count, page size, a
    /// fixed 1, compression type, number, alignment and a 64-byte zero-padded ASCII name cut at 64
    /// bytes, then a number, stored length and buffer offset for each of its pages. The map is
    /// written as a compressed system page, padded with table bytes and registered as a page
    /// record.
    /// </summary>
    private void WriteSectionMap()
    {
      MemoryStream ds = new MemoryStream();
      DwgBinaryStream stream = DwgBinaryStream.Create(ds, this.version, this.encoding);
      // The section count is written both first and fifth; the three values between them are
      // fixed.
      stream.WriteInt32(this.sections.Count);
      stream.WriteInt32(2);
      stream.WriteInt32(29696);
      stream.WriteInt32(0);
      stream.WriteInt32(this.sections.Count);
      foreach (Dwg2004SectionInfo section in this.sections)
      {
        stream.WriteUInt64(section.Size);
        stream.WriteInt32(section.PageCount);
        stream.WriteInt32(section.PageSize);
        stream.WriteInt32(1);
        stream.WriteInt32(section.CompressionType);
        stream.WriteInt32(section.EncodingFlag);
        stream.WriteInt32(section.Alignment);
        byte[] numArray = new byte[64 /*0x40*/];
        if (!string.IsNullOrEmpty(section.SectionName))
        {
          byte[] bytes = QUAVIRA.Text.Encodings.Ascii.GetBytes(section.SectionName);
          int num = Math.Min(bytes.Length, numArray.Length);
          for (int index = 0; index < num; ++index)
            numArray[index] = bytes[index];
        }
        ds.Write(numArray, 0, numArray.Length);
        foreach (Dwg2004PageEntry page in section.Pages)
        {
          if (page.Number > 0)
          {
            stream.WriteInt32(page.Number);
            stream.WriteInt32(page.PageIndex);
            stream.WriteUInt64(page.Offset2);
          }
        }
      }
      Dwg2004PageHeader pageHeader = this.WriteSystemPage(1097007163, ds);
      int length = Dwg2004Utilities.GetPaddingBits((int) (this.stream.Position - pageHeader.Offset));
      this.stream.Write(Dwg2004Utilities.randomTable, 0, length);
        // Size spans the page header, compressed data, trailing header and padding.
        pageHeader.Size = this.stream.Position - pageHeader.Offset;
      this.AddPageRecord(pageHeader);
    }

    /// <summary>
    /// Writes the number and size of every non-null page record. The page map's own record is added
    /// first, so the map lists itself, and its number and position then go into the file header
    /// fields.
    /// </summary>
    private void WritePageMap()
    {
      this.AlignStream();
      Dwg2004PageHeader pageHeader = new Dwg2004PageHeader(1097010747);
      this.AddPageRecord(pageHeader);
      // Sized at 8 bytes per record, counting the null slot as well; with N data pages Count is
      // N+3, giving 8(N+3) bytes. Size is this value plus padding, not the compressed length.
      int num1 = this.pageRecords.Count * 8;
      pageHeader.Offset = this.stream.Position;
      int num2 = num1 + Dwg2004Utilities.GetPaddingBits(num1);
      ((Dwg2004RecordBase) pageHeader).Size = (long) num2;
      MemoryStream ms = new MemoryStream();
      DwgBinaryStream binaryStream = DwgBinaryStream.Create(ms, this.version, this.encoding);
      foreach (Dwg2004RecordBase record in this.pageRecords)
      {
        if (record != null)
        {
          binaryStream.WriteInt32(record.Number);
          binaryStream.WriteInt32((int) record.Size);
        }
      }
      this.WriteCompressedPage(pageHeader, ms);
      // The last record is the page map's own header, so Flags gets its number (N+3) and
      // PageMapAddress gets its offset plus num2, minus 256.
      Dwg2004RecordBase lastRecord = this.pageRecords[this.pageRecords.Count - 1];
      this.fileHeader.Flags = lastRecord.Number;
      this.fileHeader.PageMapAddress = (ulong) lastRecord.Offset + (ulong) num2 - 256UL /*0x0100*/;
      this.fileHeader.PageMapSize = 0U;
      this.fileHeader.SectionMapSize = (uint) (this.pageRecords.Count - 1);
      this.fileHeader.ClaimsAddress = (ulong) pageHeader.Offset;
    }

    /// <summary>
    /// Numbers are 1-based positions in pageRecords, the same rule WriteDataPage uses, so all pages
    /// share one number sequence.
    /// </summary>
    private void AddPageRecord(Dwg2004PageHeader pageHeader)
    {
      pageHeader.Number = this.pageRecords.Count + 1;
      this.pageRecords.Add(pageHeader);
    }

    /// <summary>
    /// Starts the page at the current position after AlignStream, writes it compressed, and returns
    /// the header so the caller can set Size.
    /// </summary>
    private Dwg2004PageHeader WriteSystemPage(int sentinel, MemoryStream ds)
    {
      Dwg2004PageHeader pageHeader = new Dwg2004PageHeader(sentinel);
      this.AlignStream();
      pageHeader.Offset = this.stream.Position;
      this.WriteCompressedPage(pageHeader, ds);
      return pageHeader;
    }

    /// <summary>
    /// Compresses the whole buffer into one page: a 20-byte header, the compressed bytes, then a
    /// 20-byte trailing header that carries only the section type. The checksum is Adler-32 over
    /// the header as serialized before the checksum is set, continued over the compressed bytes.
    /// </summary>
    private void WriteCompressedPage(Dwg2004PageHeader pageHeader, MemoryStream ms)
    {
      pageHeader.DecompressedSize = (int) ms.Length;
      Lz77Compressor compressor = new Lz77Compressor();
      MemoryStream destination = new MemoryStream();
      compressor.Compress(ms.GetBuffer(), 0, (int) ms.Length, destination);
      pageHeader.CompressedSize = (int) destination.Length;
      MemoryStream stream = new MemoryStream();
      this.WritePageHeader(pageHeader, stream);
      pageHeader.Checksum = Dwg2004Utilities.UpdateAdler32(0U, stream.GetBuffer(), 0, (int) stream.Length);
      pageHeader.Checksum = Dwg2004Utilities.UpdateAdler32(pageHeader.Checksum, destination.GetBuffer(), 0, (int) destination.Length);
      this.WritePageHeader(pageHeader, this.stream);
      this.stream.Write(destination.GetBuffer(), 0, (int) destination.Length);
      Dwg2004PageHeader trailingHeader = new Dwg2004PageHeader(pageHeader.SectionType);
      this.WritePageHeader(trailingHeader, this.stream);
    }

    /// <summary>
    /// Writes five 4-byte fields, 20 bytes in all; the checksum pass and the file write both use
    /// this layout.
    /// </summary>
    private void WritePageHeader(Dwg2004PageHeader pageHeader, Stream stream)
    {
      DwgBinaryStream binaryStream = DwgBinaryStream.Create(stream, this.version, this.encoding);
      binaryStream.WriteInt32(pageHeader.SectionType);
      binaryStream.WriteInt32(pageHeader.DecompressedSize);
      binaryStream.WriteInt32(pageHeader.CompressedSize);
      binaryStream.WriteInt32(pageHeader.CompressionType);
      binaryStream.WriteUInt32(pageHeader.Checksum);
    }

    /// <summary>
    /// Splits the buffer into pages of PageSize bytes, which must be positive or the division
    /// throws. Example: 300 bytes at page size 256 give a full page at offset 0 and a 44-byte tail
    /// at offset 256. The tail is padded to 256 and written only when DwgUtilities.IsZeroRange does
    /// not hold for it, though Size still records all 300. An empty buffer writes no pages.
    /// </summary>
    protected void WriteSectionPages(Dwg2004SectionInfo section, MemoryStream ms, bool compressed)
    {
      section.Size = (ulong) ms.Length;
      // Sets type 2 for compressed and 1 for raw, replacing any value a caller set earlier.
      section.CompressionType = compressed ? 2 : 1;
      int pageSize = section.PageSize;
      int num1 = (int) ((long) ms.Length / (long) pageSize);
      byte[] buffer = ms.GetBuffer();
      ulong offset = 0;
      for (int index = 0; index < num1; ++index)
      {
        this.WriteDataPage(section, 1097008187, pageSize, buffer, offset, pageSize, compressed);
        offset += (ulong) pageSize;
      }
      int num2 = (int) ((long) ms.Length % (long) pageSize);
      if (num2 > 0 && !DwgUtilities.IsZeroRange(buffer, offset, (ulong) num2))
        this.WriteDataPage(section, 1097008187, pageSize, buffer, offset, num2, compressed);
    }

    /// <summary>
    /// Writes one data page: the chunk is zero-padded to dataSize and either LZ77-compressed or
    /// kept raw, then an encrypted 32-byte header is written before it. The page takes the next
    /// record number and is added to both the section's page list and pageRecords.
    /// </summary>
    private void WriteDataPage(
      Dwg2004SectionInfo section,
      int sentinel,
      int dataSize,
      byte[] buffer,
      ulong offset,
      int remSize,
      bool compressed)
    {
      MemoryStream stream1 = new MemoryStream();
      if (compressed)
      {
        MemoryStream stream2 = new MemoryStream(dataSize);
        stream2.Write(buffer, (int) offset, remSize);
        // The padding fills the gap between the real bytes and the page size, so each page holds
        // dataSize bytes before compression.
        for (int index = dataSize - remSize; index > 0; --index)
          stream2.WriteByte((byte) 0);
        Lz77Compressor compressor = new Lz77Compressor();
        compressor.Compress(stream2.GetBuffer(), 0, dataSize, stream1);
      }
      else
      {
        stream1.Write(buffer, (int) offset, remSize);
        for (int index = dataSize - remSize; index > 0; --index)
          stream1.WriteByte((byte) 0);
      }
      this.AlignStream();
      long position = this.stream.Position;
      Dwg2004PageEntry page = new Dwg2004PageEntry();
      page.Number = this.pageRecords.Count + 1;
      page.Offset2 = offset;
      // Offset2 is the chunk's position in the section buffer; Offset is its position in the file.
      page.Offset = position;
      // This checksum covers the stored data, and it then seeds the header CRC below, chaining the
      // two.
      page.Checksum = Dwg2004Utilities.UpdateAdler32(0U, stream1.GetBuffer(), 0, (int) stream1.Length);
      uint key = page.Checksum;
      int length = Dwg2004Utilities.GetPaddingBits((int) stream1.Length);
      // PageIndex holds the stored length and SectionIndex the count of real bytes. Size2 adds the
      // 32-byte header and the padding: 200 stored bytes with 8 padding bytes give 240.
      page.PageIndex = (int) stream1.Length;
      page.SectionIndex = remSize;
      page.Size2 = page.PageIndex + 32 /*0x20*/ + length;
      // The header is serialized once with Crc zero to compute Crc over it, then cleared and
      // serialized again carrying the result.
      page.Crc = 0U;
      MemoryStream stream3 = new MemoryStream(32);
      this.WriteDataPageHeader(stream3, section, page, sentinel);
      page.Crc = Dwg2004Utilities.UpdateAdler32(key, stream3.GetBuffer(), 0, (int) stream3.Length);
      stream3.SetLength(0L);
      stream3.Position = 0L;
      this.WriteDataPageHeader(stream3, section, page, sentinel);
      // Encryption comes after the CRC, so the CRC covers the plain header bytes. The key depends
      // on the stream position, which still equals the page start here.
      this.EncryptPageHeader(stream3.GetBuffer(), 0, (int) stream3.Length);
      this.stream.Write(stream3.GetBuffer(), 0, (int) stream3.Length);
      this.stream.Write(stream1.GetBuffer(), 0, (int) stream1.Length);
      // Compressed pages are followed by padding bytes from the table; a raw page must need no
      // padding, or an exception is thrown.
      if (compressed)
        this.stream.Write(Dwg2004Utilities.randomTable, 0, length);
      else if (length != 0)
        throw new Exception();
      if (page.Number > 0)
        ++section.PageCount;
      // Size spans the header, data and padding as actually written.
      page.Size = this.stream.Position - position;
      section.Pages.Add(page);
      this.pageRecords.Add(page);
    }

    /// <summary>
    /// The seven fields add up to 32 bytes, the length that the +32 offsets in WriteFileHeader and
    /// Size2 account for.
    /// </summary>
    private void WriteDataPageHeader(Stream stream, Dwg2004SectionInfo section, Dwg2004PageEntry dataSection, int sentinel)
    {
      DwgBinaryStream binaryStream = DwgBinaryStream.Create(stream, this.version, this.encoding);
      binaryStream.WriteInt32(sentinel);
      binaryStream.WriteInt32(section.EncodingFlag);
      binaryStream.WriteInt32(dataSection.PageIndex);
      binaryStream.WriteInt32(dataSection.Size2);
      binaryStream.WriteInt64((long) dataSection.Offset2);
      binaryStream.WriteUInt32(dataSection.Crc);
      binaryStream.WriteUInt32(dataSection.Checksum);
    }

    /// <summary>
    /// XORs the buffer one 4-byte int at a time with a key mixed from a constant and the low 32
    /// bits of the current stream position. The loop steps by 4, so the 32-byte header is covered
    /// in exactly eight steps.
    /// </summary>
    private unsafe void EncryptPageHeader(byte[] buffer, int offset, int size)
    {
      int num1 = 1097093995 ^ (int) this.stream.Position;
      fixed (byte* numPtr1 = &buffer[offset])
      {
        for (byte* numPtr2 = numPtr1; numPtr2 < numPtr1 + size; numPtr2 += 4)
        {
          int* numPtr3 = (int*) numPtr2;
          *numPtr3 ^= num1;
        }
      }
    }

    /// <summary>
    /// Writes Position % 32 bytes taken from the start of the table; when the position is a
    /// multiple of 32, nothing is written.
    /// </summary>
    private void AlignStream()
    {
      int num = (int) (this.stream.Position % 32L /*0x20*/);
      for (int index = 0; index < num; ++index)
        this.stream.WriteByte(Dwg2004Utilities.randomTable[index]);
    }

        /// <summary>
        /// Holds the cached font-load callback. HandleFontLoad has an empty body, so messages
        /// passed to it have no effect.
        /// </summary>
        [Serializable]
        private sealed class FontLoadHolder
        {
            public static readonly FontLoadHolder Instance = new FontLoadHolder();
            public static Action<QUAVIRA.Drawing.IFontFileLoader, string, bool> FontLoadAction;

            internal void HandleFontLoad(QUAVIRA.Drawing.IFontFileLoader plugin, string message, bool isError)
            {
            }
        }
}
