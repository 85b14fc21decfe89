/*
 * Holds the tables, section pairs, index tables and id-keyed streams of one document model, and
 * moves that model to and from a paged binary layout and a DXF group-code layout. DocumentData can
 * be built empty or pre-filled with a minimal default set of tables. DwgModelSerializer.Read walks
 * the binary file in a fixed order: header, then page table, then each section located through its
 * page index, filling a new DocumentData as it goes. Write does the reverse: it reserves room for
 * the header, writes every section while handing out page indexes, and then goes back and writes
 * the header once all its offsets are known. DxfRecordGroup and DwgFileHeader are the
 * id-plus-payload record group and the fixed header these paths share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage
{
   /// <summary>
   /// Buckets are keyed by DataStorageKey, and inside each bucket a StreamMap maps a ulong id to a
   /// list of streams, since Dump and DwgModelSerializer.WriteData enumerate it as
   /// KeyValuePair&lt;ulong, List&lt;Stream&gt;&gt;.
   /// </summary>
   internal class DocumentData : IDumpable
   {
      /// <summary>
      /// With light false every collection starts empty, which is how both readers create their
      /// target; with light true a minimal default model is built by CreateLight.
      /// </summary>
      public DocumentData( bool light )
      {
         if ( light )
         {
            CreateLight();
         }
      }
      
      public List<DxfTable2> Objects
      {
         get { return _objects; }
      }
      
      public List<DwgHandlePair> Sections
      {
         get { return _sections; }
      }
      
      public List<DwgIndexTable> Classes
      {
         get { return _classes; }
      }
      
      public Dictionary<DataStorageKey, StreamMap> Streams
      {
         get { return _streams; }
      }

      /// <summary>
      /// Returns the bucket for the key and creates an empty one when it is missing, so the call
      /// can change the model even if the caller only reads the result.
      /// </summary>
      internal StreamMap GetOrAddBucket( DataStorageKey codepage )
      {
         StreamMap pages;
         if ( !_streams.TryGetValue( codepage, out pages ) )
         {
            pages = new StreamMap();
            _streams.Add( codepage, pages );
         }
         return pages;
      }
      
      /// <summary>
      /// A null stream is rejected before any bucket is created, so a failed call leaves _streams
      /// unchanged; otherwise the bucket is found or created exactly as in GetOrAddBucket.
      /// </summary>
      public void AddStream( DataStorageKey codepage, ulong id, Stream stream )
      {
         if ( stream == null )
            throw new ArgumentNullException( StringLookup.GetString( 43055 ) );
         StreamMap pageMap;
         if ( !_streams.TryGetValue( codepage, out pageMap ) )
         {
            pageMap = new StreamMap();
            _streams.Add( codepage, pageMap );
         }
         pageMap.AddStream( id, stream );
      }
      
      /// <summary>
      /// The three lists go out as plain fields; the streams are nested under one object, with a
      /// line per bucket giving its key and page count, then each page id followed by all of its
      /// streams.
      /// </summary>
      public void Dump( DumpWriter writer )
      {
         writer.WriteField( StringLookup.GetString( 43050 ), _objects );
         writer.WriteField( StringLookup.GetString( 43026 ), _sections );
         writer.WriteField( StringLookup.GetString( 43018 ), _classes );
         writer.OpenObject( StringLookup.GetString( 43493 ) );
         foreach ( KeyValuePair<DataStorageKey, StreamMap> codepage in _streams )
         {
            writer.WriteLine( StringLookup.GetString( 43474 ), codepage.Key, codepage.Value.Count );
            foreach ( KeyValuePair<ulong, List<Stream>> page in codepage.Value )
            {
               writer.Write( StringLookup.GetString( 43431 ), page.Key );
               foreach ( Stream stream in page.Value )
               {
                  writer.Write( StringLookup.GetString( 43425 ) );
                  writer.Write( stream );
               }
               writer.WriteLine( StringLookup.GetString( 43412 ) );
            }
         }

         writer.CloseObject();
      }

      /// <summary>
      /// CreateSystem runs last and counts the pages in _streams; during construction _streams is
      /// still empty, so the light model's index table gets one group with zero entries.
      /// </summary>
      private void CreateLight()
      {
         CreateHeader();
         CreateClasses();
         CreateAcDbObjects();
         CreateDependencies();
         CreateSecurity();
         CreateObjFreeSpace();
         CreateSystem();
      }

      private void CreateHeader()
      {
         // The five default tables take Flags 0 through 4 in creation order, and
         // DwgModelSerializer.ResolveObjectType finds a table by comparing Flags to a reference's
         // Length, so each value has to stay distinct.
         DxfTable2 header = new DxfTable2 {TableName = StringLookup.GetString( 43410 ), Flags = 0};
         // Handles 0 and 1 match the Handle values of the two records added below.
         header.Handles.Add( 0x0 );
         header.Handles.Add( 1 );
         _objects.Add( header );

         // Both eight-byte chunks have only their first byte set, to 2 and 3, the handles given to
         // the classes and object tables further down.
         DwgRecord hVar = new DwgRecord {Flags = AttributeKind.All, Handle = 0, Text = StringLookup.GetString( 43405 ), TypeCode = 10};
         hVar.Chunks.Add( new byte[] {0x2, 0, 0, 0, 0, 0, 0, 0} );
         hVar.Chunks.Add( new byte[] {0x3, 0, 0, 0, 0, 0, 0, 0} );
         header.Records.Add( hVar );

         header.Records.Add( new DwgRecord {Flags = AttributeKind.All, Handle = 1, Text = StringLookup.GetString( 43378 ), TypeCode = 15} );

         // Each of the four sub-objects gets a Count from 1 to 4 and a group-code payload; the
         // first two are addressed by Index 0 and the last two by a Label equal to the first
         // record's Text.
         DxfPayloadStorage dxfBool291 = new DxfPayloadStorage {Name = StringLookup.GetString( 43385 ), Flags = ValueKind.Bool};
         dxfBool291.Owner = new GroupValue( 291, true );
         header.SubObjects.Add( new DxfSubObject {Index = 0, Count = 1, ExtraData = dxfBool291} );
         DxfPayloadStorage dxfBool291_2 = new DxfPayloadStorage {Name = StringLookup.GetString( 43357 ), Flags = ValueKind.Bool};
         dxfBool291_2.Owner = new GroupValue( 291, true );
         header.SubObjects.Add( new DxfSubObject {Index = 0, Count = 2, ExtraData = dxfBool291_2} );
         DxfPayloadStorage dxfBool291_LWP = new DxfPayloadStorage {Name = StringLookup.GetString( 43342 ), Flags = ValueKind.Bool};
         dxfBool291_LWP.Owner = new GroupValue( 291, true );
         header.SubObjects.Add( new DxfSubObject
         {
            Label = StringLookup.GetString( 43405 ),
            Count = 3,
            ExtraData = dxfBool291_LWP
         } );
         DxfPayloadStorage dxfByte282 = new DxfPayloadStorage {Name = StringLookup.GetString( 43327 ), Flags = ValueKind.Byte};
         // The explicit byte cast keeps the boxed value's type consistent with ValueKind.Byte;
         // without it the literal 1 would be boxed as an int.
         dxfByte282.Owner = new GroupValue( 282, (byte) 1 );
         header.SubObjects.Add( new DxfSubObject
         {
            Label = StringLookup.GetString( 43405 ),
            Count = 4,
            ExtraData = dxfByte282
         } );
      }

      private void CreateClasses()
      {
         DxfTable2 classes = new DxfTable2 {Flags = 1, TableName = StringLookup.GetString( 43287 )};
         DwgRecord classToken =
            new DwgRecord {Flags = AttributeKind.All, Handle = 2, Text = StringLookup.GetString( 43765 ), TypeCode = 1};
         classes.Records.Add( classToken );
         _objects.Add( classes );
      }

      private void CreateAcDbObjects()
      {
         DxfTable2 objects = new DxfTable2 {Flags = 2, TableName = StringLookup.GetString( 43753 )};
         DwgRecord objectsToken =
            new DwgRecord {Flags = AttributeKind.All, Handle = 3, Text = StringLookup.GetString( 43716 ), TypeCode = 1};
         objects.Records.Add( objectsToken );
         _objects.Add( objects );
      }

      private void CreateDependencies()
      {
         DxfTable2 dependencies = new DxfTable2 {Flags = 3, TableName = StringLookup.GetString( 43701 )};
         DwgRecord dependenciesToken =
            new DwgRecord {Flags = AttributeKind.All, Handle = 4, Text = StringLookup.GetString( 43671 ), TypeCode = 1};
         dependencies.Records.Add( dependenciesToken );
         _objects.Add( dependencies );
      }

      private void CreateSecurity()
      {
         DxfTable2 security = new DxfTable2 {Flags = 4, TableName = StringLookup.GetString( 43672 )};
         // This is the one default record whose Flags is Section0AndHandle; it carries a
         // SecondaryHandle of 1 and a single zero byte as its only chunk.
         DwgRecord securityToken = new DwgRecord {
            Flags = AttributeKind.Section0AndHandle, 
            Handle = 5, 
            Text = StringLookup.GetString( 43642 ), 
            TypeCode = 7, 
            SecondaryHandle = 1
         };
         securityToken.Chunks.Add( new byte[1] );
         security.Records.Add( securityToken );
         _objects.Add( security );
      }

      private void CreateObjFreeSpace()
      {
         // Four pairs, all at offset 8, with sizes 1, 1, 1 and 0.
         _sections.Add( new DwgHandlePair {Offset = 8, Size = 0x1} );
         _sections.Add( new DwgHandlePair {Offset = 8, Size = 0x1} );
         _sections.Add( new DwgHandlePair {Offset = 8, Size = 0x1} );
         _sections.Add( new DwgHandlePair {Offset = 8, Size = 0x0} );
      }

      /// <summary>
      /// Builds one index group with a single entry per page across all buckets; objPageId serves
      /// as both the array slot and the entry's stored value.
      /// </summary>
      private void CreateSystem()
      {
         DwgIndexTable systemData = new DwgIndexTable {Seed = 0};
         ulong objPageId = 0;
         systemData.Groups = new DwgIndexTable.DwgIndexEntry[1][];
         int entryCount = 0;
         // The group array is sized before it is filled, so the first pass has to count pages in
         // every bucket.
         foreach ( KeyValuePair<DataStorageKey, StreamMap> codepage in _streams )
         {
            entryCount += codepage.Value.Count;
         }
         systemData.Groups[0] = new DwgIndexTable.DwgIndexEntry[entryCount];
         foreach ( KeyValuePair<DataStorageKey, StreamMap> codepage in _streams )
         {
            foreach ( KeyValuePair<ulong, List<Stream>> page in codepage.Value )
            {
               // With buckets of 2 and 1 pages the array has 3 slots, and the entries get values
               // 0, 1 and 2 with the page ids as keys, in dictionary enumeration order.
               DwgIndexTable.DwgIndexEntry buShifter = new DwgIndexTable.DwgIndexEntry {Key = page.Key};
               buShifter.Values.Add( objPageId );
               systemData.Groups[0][objPageId] = buShifter;
               objPageId++;
            }
         }
         _classes.Add( systemData );
      }

      private readonly List<DxfTable2> _objects = new List<DxfTable2>();
      private readonly List<DwgHandlePair> _sections = new List<DwgHandlePair>();
      private readonly List<DwgIndexTable> _classes = new List<DwgIndexTable>();
      private readonly Dictionary<DataStorageKey, StreamMap> _streams = new Dictionary<DataStorageKey, StreamMap>();

      /// <summary>
      /// Carries state between calls: Read and Write fill _pageTable, _objMapPages, _classSection
      /// and _entriesByHandle, and nothing here clears them, so a second Read or Write on the same
      /// instance adds to whatever the first left behind.
      /// </summary>
      internal class DwgModelSerializer
      {
         public DwgBinaryStream DwgStream
         {
            get { return _dwgStream; }
            set { _dwgStream = value; }
         }

         public long BaseOffset
         {
            get { return _baseOffset; }
         }

         public const string DataSectionTag = "ACDSDATA";

         public event EventHandler<RecordEventArgs> ObjectWritten;

         public DocumentData Model
         {
            get { return _model; }
         }

         public DwgFileHeader Header
         {
            get { return _header; }
         }

         public StoredObject.SegmentTable PageTable
         {
            get { return _pageTable; }
         }

         public StoredObject.SegmentIndex ObjectIndex
         {
            get { return _objectIndex; }
         }

         public StoredObject.HeaderIndex ObjectIdSection
         {
            get { return _objectIdSection; }
         }

         public StoredObject.ItemList ClassSection
         {
            get { return _classSection; }
         }

         /// <summary>
         /// Filled by ProcHeader: each owner page index maps to its segment references in file
         /// order, and ProcClass relies on that order.
         /// </summary>
         public SortedDictionary<uint, List<StoredObject.SegmentIndex.SegmentRef>> EntriesByHandle
         {
            get { return _entriesByHandle; }
         }
         
         public Dictionary<ulong, DxfRecordGroup> GroupsByKey
         {
            get { return _groupsByKey; }
         }

         /// <summary>
         /// Looks up a reference by its position in the segment index and resolves its type through
         /// the model's tables, so it is only meaningful after Read has loaded both.
         /// </summary>
         public DataStorageKey ResolveHandle( int index )
         {
            StoredObject.SegmentIndex.SegmentRef fixa = _objectIndex.Segments[index];
            return ResolveObjectType( fixa );
         }

         /// <summary>
         /// The type comes from the first object table whose Flags equals the reference's Length.
         /// If none matches, Undefined (-1) is returned, and the stream is stored under
         /// that key.
         /// </summary>
         public DataStorageKey ResolveObjectType( StoredObject.SegmentIndex.SegmentRef fix )
         {
            DataStorageKey handleRef = DataStorageKey.Undefined;
            DxfTable2 table = _model.Objects.Find( candidate => candidate.Flags == fix.Length );
            if ( table != null )
            {
               handleRef = table.Mode;
            }
            return handleRef;
         }

         /// <summary>
         /// The new model is published through LightOut before parsing begins, and every section
         /// position is computed relative to the stream position at entry, so the file may begin
         /// anywhere in the stream.
         /// </summary>
         public void Read( out DocumentData LightOut, DwgBinaryStream explicitlyReader, IList<DxfMessage> msgHandler )
         {
            _model = new DocumentData( false );
            _messages = msgHandler;
            LightOut = _model;
            _dwgStream = explicitlyReader;
            _baseOffset = explicitlyReader.Position;
            // The header is read first because it supplies the page-table offset and the page
            // indexes of the object-id, object-map and class sections.
            _header.ReadFrom( explicitlyReader );
            // The order matters: the page table has to be read before any GetSegmentHeader call,
            // and ProcMetaData has to add the tables before ProcClass runs, because
            // ResolveObjectType searches _model.Objects.
            ProcPreHeaderSentinel();
            ProcObjects();
            ProcMetaData();
            ProcHeader();
            ProcClass();
            ProcData();

            // Index tables from the class section are added to the model only after everything
            // else has been read.
            LightOut.Classes.AddRange( _classSection.Items );
         }
         
         public void AddMessage( DxfMessage msg )
         {
            _messages.Add( msg );
         }

         /// <summary>
         /// Seeks to base plus the header's SectionOffset and reads the page table that maps every
         /// later page index to an address.
         /// </summary>
         private void ProcPreHeaderSentinel()
         {
            _dwgStream.Position = _baseOffset + _header.SectionOffset;
            _pageTable.ReadFields( this );
         }

         /// <summary>
         /// Turns a page index that points past the table into an InvalidDataException rather than
         /// an indexer failure.
         /// </summary>
         private StoredObject.SegmentTable.SegmentHeader GetSegmentHeader( uint index )
         {
            if ( index >= (uint) _pageTable.SegmentHeaders.Count )
               throw new InvalidDataException( "Segment index " + index + " is outside the segment table." );
            return _pageTable.SegmentHeaders[(int) index];
         }

         /// <summary>
         /// References marked unowned are skipped; all others are grouped by the page index of
         /// their owner, ready for ProcClass.
         /// </summary>
         private void ProcHeader()
         {
            _dwgStream.Position = _baseOffset + (long) GetSegmentHeader( _header.ObjectMapSectionIndex ).Address;
            _objectIndex.ReadFields( this );
            foreach ( StoredObject.SegmentIndex.SegmentRef header in _objectIndex.Segments )
            {
               if ( !header.IsUnowned )
               {
                  List<StoredObject.SegmentIndex.SegmentRef> sectionHeader;
                  if ( !_entriesByHandle.TryGetValue( header.Owner, out sectionHeader ) )
                  {
                     sectionHeader = new List<StoredObject.SegmentIndex.SegmentRef>();
                     _entriesByHandle.Add( header.Owner, sectionHeader );
                  }
                  sectionHeader.Add( header );
               }
            }
         }

         /// <summary>
         /// For each owner page, in ascending page-index order, reads an object table and pairs its
         /// entries with that page's references by position.
         /// </summary>
         private void ProcClass()
         {
            foreach ( var sectionHeaders in _entriesByHandle )
            {
               _dwgStream.Position = _baseOffset +
                                              (long) GetSegmentHeader( sectionHeaders.Key ).Address;
               StoredObject.ObjectTable dataMap = new StoredObject.ObjectTable();
               dataMap.ReadFields( this );
               List<StoredObject.SegmentIndex.SegmentRef> headers = sectionHeaders.Value;
               // The index also advances for entries with no payload, so with entries [A, null, B]
               // and references [r0, r1, r2], A takes r0 and B takes r2.
               int index = 0;
               foreach ( StoredObject.ObjectTable.ObjectEntry subSection in dataMap.Entries )
               {
                  if ( subSection.Payload != null )
                  {
                     // Only entries that carry a payload are checked against the reference count,
                     // so any extra entries without payloads pass through.
                     if ( index >= headers.Count )
                        throw new InvalidDataException( "Object table entry " + index + " has no matching segment reference." );
                     Stream dataStream = subSection.Payload.ReadStream( this );
                     // The resolved type picks the bucket and the entry's Handle becomes the
                     // stream id.
                     _model.AddStream( ResolveObjectType( headers[index] ), subSection.Handle, dataStream );
                  }
                  index++;
               }
            }
         }

         private void ProcObjects()
         {
            _dwgStream.Position = _baseOffset +
                                           (long) GetSegmentHeader( _header.ObjectIdSectionIndex ).Address;
            _objectIdSection.ReadFields( this );
         }

         /// <summary>
         /// Reads one string store per owner id in the object-id section, then adds all of their
         /// named references to the model's tables and all of their handle references to its
         /// section pairs.
         /// </summary>
         private void ProcMetaData()
         {
            _objMapPages.Capacity = _objectIdSection.OwnerIds.Count;
            foreach ( uint address in _objectIdSection.OwnerIds )
            {
               _dwgStream.Position = _baseOffset + (long) GetSegmentHeader( address ).Address;
               StoredObject.StringStore objmap = new StoredObject.StringStore();
               objmap.ReadFields( this );
               _objMapPages.Add( objmap );
            }
            foreach ( StoredObject.StringStore procMap in _objMapPages )
            {
               _model.Objects.AddRange( procMap.NamedReferences );
               _model.Sections.AddRange( procMap.HandleReferences );
            }
         }

         /// <summary>
         /// The class section comes from the page the header names; Read copies its items into the
         /// model afterward.
         /// </summary>
         private void ProcData()
         {
            _dwgStream.Position = _baseOffset + (long) GetSegmentHeader( _header.ClassSectionIndex ).Address;
            _classSection.ReadFields( this );
         }

         /// <summary>
         /// Sections are written in a fixed order, each one taking the next page index, and the
         /// header is written last because its offsets and indexes are known only after the
         /// sections are out.
         /// </summary>
         public void Write( DocumentData saveFrom, DwgBinaryStream mayor )
         {
            _dwgStream = mayor;
            _model = saveFrom;

            StoredObject.StringStore objMapPage = new StoredObject.StringStore();
            objMapPage.NamedReferences.AddRange( saveFrom.Objects );
            objMapPage.HandleReferences.AddRange( saveFrom.Sections );
            _objMapPages.Add( objMapPage );

            _classSection.Items.AddRange( saveFrom.Classes );

            long beforeWritingPos = mayor.Position;
            _baseOffset = beforeWritingPos;

            // 128 zero bytes hold the place where the header will be written at the end.
            for ( int index = 0; index < PRE_HEADER_SENTINEL_LENGTH; ++index )
            {
               mayor.WriteByte( 0 );
            }

            // Page index 0 stays as a default entry and index 1 is kept for the page table itself,
            // which WriteHeaderMap fills in; _startAddress is 2 afterward.
            AddHeaderMapEntry( new StoredObject.SegmentTable.SegmentHeader() );
            AddHeaderMapEntry( new StoredObject.SegmentTable.SegmentHeader() );
            // The data sections come first, so any large-object pages take indexes starting at 2,
            // ahead of the data map.
            WriteData( mayor );
            WriteHeader( mayor );
            WriteObjMapPages( mayor );
            WriteObjects( mayor );
            WriteSystem( mayor );
            WriteHeaderMap( mayor );

            // Records how many bytes the whole write used, counted from the base, placeholder
            // included.
            _header.TrailerSize = (int) ( mayor.Position - beforeWritingPos );

            // Goes back to the placeholder and overwrites it with the header, which leaves the
            // stream just after the header and not at the end of the written data.
            _dwgStream.Position = beforeWritingPos;
            _header.WriteTo( mayor );
         }

         /// <summary>
         /// _startAddress always equals the number of entries added, so its value before a call is
         /// the index the new entry receives.
         /// </summary>
         private void AddHeaderMapEntry( StoredObject.SegmentTable.SegmentHeader segmentHeader )
         {
            _pageTable.SegmentHeaders.Add( segmentHeader );
            ++_startAddress;
         }

         /// <summary>
         /// Collects every stream of every bucket into one object table, keyed by its page id;
         /// streams above the size limit are first written out as separate pages.
         /// </summary>
         private void WriteData( DwgBinaryStream w )
         {
            StoredObject.ObjectTable dataMap = new StoredObject.ObjectTable();
            // WriteSection assigns PreviewAddress again when the table is written, after any
            // large-object pages have used up their indexes.
            dataMap.Storage.PreviewAddress = _startAddress;
            foreach ( KeyValuePair<DataStorageKey, StreamMap> codepage in _model.Streams )
            {
               foreach ( KeyValuePair<ulong, List<Stream>> page in codepage.Value )
               {
                  foreach ( Stream dataStream in page.Value )
                  {
                     // The limit is 0x40000 bytes, or 262,144; a stream of exactly that length is
                     // still stored inline.
                     if ( dataStream.Length > 0x40000 )
                     {
                        StoredObject.ObjectTable.LargeObjectData multiSectionStream = WriteMultiSection( w, page.Key, dataStream );
                        dataMap.AddEntry( page.Key, multiSectionStream );
                     }
                     else
                     {
                        StreamDataHolder dataSequence = new StreamDataHolder {Data = dataStream};
                        dataMap.AddEntry( page.Key, dataSequence );
                     }
                  }
               }
            }
            WriteSection( w, dataMap );
         }

         /// <summary>
         /// Splits one stream into consecutive pages that are written right away, and returns a
         /// descriptor that lists each page's index and length for the data map.
         /// </summary>
         private StoredObject.ObjectTable.LargeObjectData WriteMultiSection( DwgBinaryStream w, ulong sentinelId, Stream dataStream )
         {
            StoredObject.ObjectTable.LargeObjectData multiSectionHeaderStream = new StoredObject.ObjectTable.LargeObjectData();
            multiSectionHeaderStream.SetSize( (ulong) dataStream.Length );
            uint sectionSize = 0;
            int index = 0;
            // sectionSize is the source offset of the current page and grows by PageSize each
            // pass; with a DataSize of 0x50000 and a PageSize of 0x40000, pages start at offsets 0
            // and 0x40000.
            while ( sectionSize < multiSectionHeaderStream.DataSize )
            {
               // The offset is taken before the record is written, so the page-table entry points
               // at where the page begins, relative to the base.
               ulong preCalcSize = (ulong) ( w.Position - _baseOffset );
               StoredObject.StreamSegment section = new StoredObject.StreamSegment {
                  RecordStart = multiSectionHeaderStream.DataSize, 
                  Type = (int) multiSectionHeaderStream.PageCount, 
                  PayloadSize = index < multiSectionHeaderStream.PageCount - 1U ? multiSectionHeaderStream.PageSize : multiSectionHeaderStream.LastPageSize, 
                  Flags = index, 
                  RecordEnd = sectionSize
               };
               section.Storage.PreviewAddress = _startAddress;
               // The payload covers only this page's slice of the source stream, starting at
               // RecordEnd and PayloadSize bytes long.
               section.Payload = new StreamSegment( dataStream, (int) section.RecordEnd, (int) section.PayloadSize );
               section.WriteRecord( this );
               multiSectionHeaderStream.Chunks.Add( new StoredObject.ObjectTable.LargeObjectData.ChunkReference
               {
                  ChunkIndex = _startAddress, 
                  ChunkLength = (uint) section.PayloadSize
               } );
               // The chunk's ChunkIndex and this entry's position in the page table are the same
               // number, because both come from _startAddress before it is incremented.
               AddHeaderMapEntry( new StoredObject.SegmentTable.SegmentHeader {
                  Address = preCalcSize, 
                  Size = section.Storage.SectionPageAddress
               } );
               ++index;
               sectionSize += multiSectionHeaderStream.PageSize;
            }
            return multiSectionHeaderStream;
         }

         /// <summary>
         /// The page index is stored in the header after the section has been written, because
         /// WriteSection assigns it during the write.
         /// </summary>
         private void WriteHeader( DwgBinaryStream w )
         {
            WriteSection( w, _objectIndex );
            _header.ObjectMapSectionIndex = _objectIndex.Storage.PreviewAddress;
         }

         private void WriteObjMapPages( DwgBinaryStream w )
         {
            foreach ( StoredObject.StringStore objMapPage in _objMapPages )
            {
               WriteSection( w, objMapPage );
            }
         }

         private void WriteObjects( DwgBinaryStream w )
         {
            WriteSection( w, _objectIdSection );
            _header.ObjectIdSectionIndex = _objectIdSection.Storage.PreviewAddress;
         }

         private void WriteSystem( DwgBinaryStream w )
         {
            WriteSection( w, _classSection );
            _header.ClassSectionIndex = _classSection.Storage.PreviewAddress;
         }

         /// <summary>
         /// Writes the page table last, so it lists every page, itself included, and points the
         /// header at it.
         /// </summary>
         private void WriteHeaderMap( DwgBinaryStream w )
         {
            long sectionStart = w.Position - _baseOffset;
            // The length is 12 bytes per entry plus 48; with seven entries that is 132, which is
            // then rounded up by PaddingFor to a multiple of 128.
            int sectionLength = _pageTable.SegmentHeaders.Count * 12 + 48;
            uint sectionLengthWithCRC = (uint) sectionLength + StoredObject.PaddingFor( (uint) sectionLength, 128 );
            _pageTable.Storage.PreviewAddress = 1;
            // Entry 1 was reserved in Write for this table, so it is filled here with the table's
            // own start and padded length before the table is serialized.
            _pageTable.SegmentHeaders[1].Address = (ulong) sectionStart;
            _pageTable.SegmentHeaders[1].Size = sectionLengthWithCRC;
            _pageTable.WriteRecord( this );
            // Stored relative to the base, matching ProcPreHeaderSentinel, which seeks to base
            // plus SectionOffset.
            _header.SectionOffset = (uint) sectionStart;
            _header.PageCount = _pageTable.SegmentHeaders.Count;
         }

         /// <summary>
         /// Writes one section at the current position and adds its page-table entry, whose address
         /// is the section's start relative to the base.
         /// </summary>
         private void WriteSection( DwgBinaryStream w, StoredObject sec )
         {
            long sectionStart = w.Position - _baseOffset;
            // Setting PreviewAddress to _startAddress before AddHeaderMapEntry means a section's
            // PreviewAddress is the index of its own page-table entry, which is what the header
            // index fields need on read.
            sec.Storage.PreviewAddress = _startAddress;
            sec.WriteRecord( this );
            AddHeaderMapEntry( new StoredObject.SegmentTable.SegmentHeader
            {
               Address = (ulong) sectionStart, 
               Size = sec.Storage.SectionPageAddress
            } );
            // Raised once per section, after that section's page-table entry has been added.
            OnObjectWritten( new RecordEventArgs( sec ) );
         }

         protected virtual void OnObjectWritten( RecordEventArgs eventArgs )
         {
            if ( ObjectWritten != null )
            {
               ObjectWritten( this, eventArgs );
            }
         }

         /// <summary>
         /// Reads from the current token up to an end marker, keeping tables and qualifying record
         /// groups; all other tokens are skipped one at a time.
         /// </summary>
         public void ReadDxf( out DocumentData LightOut, DxfReader binder )
         {
            LightOut = new DocumentData( false );
            _model = LightOut;

            // Each branch moves the reader forward; DxfRecordGroup.ReadFrom always advances at
            // least past its opening token, so the loop keeps making progress.
            while ( binder.CurrentToken != CommonGroupValues.ZeroCodeValue02 && binder.CurrentToken != GroupValue.Sentinel )
            {
               if ( binder.CurrentToken.GroupCode == 0 )
               {
                  string name = (string) binder.CurrentToken.Value;
                  if ( name == StringLookup.GetString( 43602 ) )
                  {
                     DxfTable2 databaseObject = new DxfTable2();
                     databaseObject.ReadFromDxf( binder );
                     LightOut.Objects.Add( databaseObject );
                  }
                  else if ( name == StringLookup.GetString( 43591 ) )
                  {
                     DxfRecordGroup sentinelStream = new DxfRecordGroup();
                     sentinelStream.ReadFrom( binder );
                     // Only a group with exactly two records carrying the expected names becomes a
                     // stream; any other group is read and discarded.
                     if ( sentinelStream.Records.Count == 2 && sentinelStream.Records[0].Name == StringLookup.GetString( 43596 ) &&
                          sentinelStream.Records[1].Name == StringLookup.GetString( 43569 ) )
                     {
                        DxfPayloadStorage idData = sentinelStream.Records[0];
                        DxfPayloadStorage contents = sentinelStream.Records[1];
                        // These casts unbox, so the id has to be a boxed ulong and the contents a
                        // Stream; any other boxed type throws InvalidCastException.
                        ulong id = (ulong) idData.Owner.Value;
                        Stream origContents = (Stream) contents.Owner.Value;
                        // Every stream read from DXF goes into the Codepage1252 bucket, whatever
                        // its original key.
                        LightOut.AddStream( DataStorageKey.Codepage1252, id, origContents );
                     }
                  }
                  else
                  {
                     binder.AdvanceToken();
                  }
               }
               else
               {
                  binder.AdvanceToken();
               }
            }
         }

         /// <summary>
         /// Writes a fixed opening with groups 2, 70 and 71, then every table, then one record
         /// group per stream in the Codepage1252 bucket, and finally a closing group 0.
         /// </summary>
         public void WriteDxf( DocumentData ExampleSilo, DxfWriter bind )
         {
            _model = ExampleSilo;
            bind.WriteValue( 0, StringLookup.GetString( 43576 ) );
            bind.WriteValue( 2, StringLookup.GetString( 43552 ) );
            bind.WriteValue( 70, (short) 2 );
            bind.WriteValue( 71, (short) 2 );
            foreach ( DxfTable2 databaseObject in ExampleSilo.Objects )
            {
               databaseObject.WriteToDxf( bind );
            }
            // GetOrAddBucket adds an empty Codepage1252 bucket to the model if there is none, and
            // streams in any other bucket are not written here.
            foreach ( KeyValuePair<ulong, List<Stream>> codepage in ExampleSilo.GetOrAddBucket( DataStorageKey.Codepage1252 ) )
            {
               foreach ( Stream stream in codepage.Value )
               {
                  DxfRecordGroup sentinelStream = new DxfRecordGroup();
                  DxfPayloadStorage idData = new DxfPayloadStorage {
                     Name = StringLookup.GetString( 43543 ), 
                     Flags = ValueKind.Long
                  };
                  // The page id goes out under group 320 as a ulong, which is the type ReadDxf
                  // unboxes when reading it back.
                  idData.Owner = new GroupValue( 320, codepage.Key );
                  sentinelStream.Records.Add( idData );
                  DxfPayloadStorage contents = new DxfPayloadStorage {Name = StringLookup.GetString( 43548 ), Flags = ValueKind.Binary};
                  contents.Owner = new GroupValue( 310, stream );
                  sentinelStream.Records.Add( contents );
                  sentinelStream.WriteTo( bind );
               }
            }
            bind.WriteValue( 0, StringLookup.GetString( 43523 ) );
         }

         private const int PRE_HEADER_SENTINEL_LENGTH = 128;
         private DwgBinaryStream _dwgStream;
         private IList<DxfMessage> _messages;
         private long _baseOffset;
         private DocumentData _model;
         /// <summary>
         /// Counts page-table entries during Write, so it is both the next page index to assign and
         /// the current entry count.
         /// </summary>
         private uint _startAddress;
         private readonly DwgFileHeader _header = new DwgFileHeader();
         private readonly StoredObject.SegmentTable _pageTable = new StoredObject.SegmentTable();
         private readonly StoredObject.SegmentIndex _objectIndex = new StoredObject.SegmentIndex();
         private readonly StoredObject.HeaderIndex _objectIdSection = new StoredObject.HeaderIndex();
         /// <summary>
         /// On read it holds one string store per owner id; on write it holds the single store
         /// built from the model's tables and section pairs.
         /// </summary>
         private readonly List<StoredObject.StringStore> _objMapPages = new List<StoredObject.StringStore>();
         private readonly StoredObject.ItemList _classSection = new StoredObject.ItemList();
         private readonly SortedDictionary<uint, List<StoredObject.SegmentIndex.SegmentRef>> _entriesByHandle = new SortedDictionary<uint, List<StoredObject.SegmentIndex.SegmentRef>>();
         private readonly Dictionary<ulong, DxfRecordGroup> _groupsByKey = new Dictionary<ulong, DxfRecordGroup>();
      }
   }

   /// <summary>
   /// One id plus a list of payload records, read from and written to DXF group codes.
   /// </summary>
   internal class DxfRecordGroup : IDumpable
   {
      public uint Handle
      {
         get { return _handle; }
         set { _handle = value; }
      }

      public List<DxfPayloadStorage> Records
      {
         get { return _records; }
      }

      /// <summary>
      /// The current token has to be a group 0 with the expected name, or an exception is thrown;
      /// reading then runs until the next group 0, a group 101 or the sentinel.
      /// </summary>
      public void ReadFrom( DxfReader vellum )
      {
         if ( vellum.CurrentToken.GroupCode != 0 )
            throw new Exception( StringLookup.GetString( 43532 ) + vellum.CurrentToken.GroupCode + StringLookup.GetString( 44005 ) );
         if ( vellum.CurrentToken.Value as string != StringLookup.GetString( 44003 ) )
            throw new Exception( StringLookup.GetString( 44008 ) + vellum.CurrentToken.Value + StringLookup.GetString( 44005 ) );
         vellum.AdvanceToken();
         while ( vellum.CurrentToken.GroupCode != 0 && vellum.CurrentToken.GroupCode != 101 &&
                 vellum.CurrentToken != GroupValue.Sentinel )
         {
            switch ( vellum.CurrentToken.GroupCode )
            {
               // A group 2 starts a payload record, which reads its own groups and leaves the
               // reader past them.
               case 2:
               {
                  DxfPayloadStorage byteGroup = new DxfPayloadStorage();
                  byteGroup.ReadRecords( vellum );
                  _records.Add( byteGroup );
                  break;
               }
               case 90:
               {
                  // The value is unboxed as int and reinterpreted as uint, so -1 becomes
                  // 4294967295.
                  _handle = (uint) (int) vellum.CurrentToken.Value;
                  vellum.AdvanceToken();
                  break;
               }
               default:
               {
                  vellum.AdvanceToken();
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Writes the opening group 0 and the id under group 90, then every record in list order.
      /// </summary>
      public void WriteTo( DxfWriter plater )
      {
         plater.WriteValue( 0, StringLookup.GetString( 43968 ) );
         // The cast back to int is the inverse of the one in ReadFrom, so an id above int.MaxValue
         // is written as a negative number and read back unchanged.
         plater.WriteValue( 90, (int) _handle );
         foreach ( DxfPayloadStorage code in _records )
         {
            code.WriteToDxf( plater );
         }
      }

      public void Dump( DumpWriter writer )
      {
         writer.WriteField( StringLookup.GetString( 43957 ), _handle );
         writer.WriteField( StringLookup.GetString( 43961 ), _records );
      }

      private uint _handle;
      private readonly List<DxfPayloadStorage> _records = new List<DxfPayloadStorage>();
   }

   /// <summary>
   /// Fourteen 32-bit fields in a fixed order; ReadFrom and WriteTo must keep the same order, and
   /// Write reserves 128 bytes for them.
   /// </summary>
   internal class DwgFileHeader : IDumpable
   {
      public uint Signature
      {
         get { return _signature; }
         set { _signature = value; }
      }

      public int PageSize
      {
         get { return _pageSize; }
         set { _pageSize = value; }
      }

      public int Version
      {
         get { return _version; }
         set { _version = value; }
      }

      public int SubVersion
      {
         get { return _subVersion; }
         set { _subVersion = value; }
      }

      public int HeaderFlagA
      {
         get { return _headerFlagA; }
         set { _headerFlagA = value; }
      }

      public int HeaderFlagB
      {
         get { return _headerFlagB; }
         set { _headerFlagB = value; }
      }

      public uint SectionOffset
      {
         get { return _sectionOffset; }
         set { _sectionOffset = value; }
      }

      public int SectionCountA
      {
         get { return _sectionCountA; }
         set { _sectionCountA = value; }
      }

      public int PageCount
      {
         get { return _pageCount; }
         set { _pageCount = value; }
      }

      public uint ObjectIdSectionIndex
      {
         get { return _objectIdSectionIndex; }
         set { _objectIdSectionIndex = value; }
      }

      public uint ObjectMapSectionIndex
      {
         get { return _objectMapSectionIndex; }
         set { _objectMapSectionIndex = value; }
      }

      public uint ClassSectionIndex
      {
         get { return _classSectionIndex; }
         set { _classSectionIndex = value; }
      }

      public uint TrailingIndex
      {
         get { return _trailingIndex; }
         set { _trailingIndex = value; }
      }

      public int TrailerSize
      {
         get { return _trailerSize; }
         set { _trailerSize = value; }
      }

      public void Dump( DumpWriter writer )
      {
         writer.WriteField( StringLookup.GetString( 43937 ), _signature );
         writer.WriteField( StringLookup.GetString( 43923 ), _pageSize );
         writer.WriteField( StringLookup.GetString( 43908 ), _version );
         writer.WriteField( StringLookup.GetString( 43915 ), _subVersion );
         writer.WriteField( StringLookup.GetString( 43891 ), _headerFlagA );
         writer.WriteField( StringLookup.GetString( 43898 ), _headerFlagB );
         writer.WriteField( StringLookup.GetString( 43862 ), _sectionOffset );
         writer.WriteField( StringLookup.GetString( 43843 ), _sectionCountA );
         writer.WriteField( StringLookup.GetString( 43839 ), _pageCount );
         writer.WriteField( StringLookup.GetString( 43816 ), _objectIdSectionIndex );
         writer.WriteField( StringLookup.GetString( 43776 ), _objectMapSectionIndex );
         writer.WriteField( StringLookup.GetString( 44282 ), _classSectionIndex );
         writer.WriteField( StringLookup.GetString( 44247 ), _trailingIndex );
         writer.WriteField( StringLookup.GetString( 44229 ), _trailerSize );
      }

      /// <summary>
      /// Reads every field in order without checking any value; validation happens only in WriteTo.
      /// </summary>
      internal void ReadFrom( DwgBinaryStream input )
      {
         _signature = input.ReadUInt32();
         _pageSize = input.ReadInt32();
         _version = input.ReadInt32();
         _subVersion = input.ReadInt32();
         _headerFlagA = input.ReadInt32();
         _headerFlagB = input.ReadInt32();
         _sectionOffset = input.ReadUInt32();
         _sectionCountA = input.ReadInt32();
         _pageCount = input.ReadInt32();
         _objectIdSectionIndex = input.ReadUInt32();
         _objectMapSectionIndex = input.ReadUInt32();
         _classSectionIndex = input.ReadUInt32();
         _trailingIndex = input.ReadUInt32();
         _trailerSize = input.ReadInt32();
      }

      /// <summary>
      /// Each check runs after its field has been written, so a failure leaves the earlier fields
      /// already in the output.
      /// </summary>
      internal void WriteTo( DwgBinaryStream output )
      {
         output.WriteUInt32( _signature );
         if ( _signature != DSC_SENTINEL )
            throw new Exception( StringLookup.GetString( 44236 ) + _signature + StringLookup.GetString( 44192 ) + DSC_SENTINEL +
                                 StringLookup.GetString( 44181 ) );
         output.WriteInt32( _pageSize );
         output.WriteInt32( _version );
         // Version 2 and version 3 are both accepted; the signature and subversion must match
         // their constants exactly.
         if ( _version != 2 && _version != 3 )
            throw new Exception( StringLookup.GetString( 44179 ) + _version +
                                 StringLookup.GetString( 44161 ) );
         output.WriteInt32( _subVersion );
         if ( _subVersion != MAP_VERSION )
            throw new Exception( StringLookup.GetString( 44159 ) + _subVersion + StringLookup.GetString( 44192 ) +
                                 MAP_VERSION + StringLookup.GetString( 44181 ) );
         output.WriteInt32( _headerFlagA );
         output.WriteInt32( _headerFlagB );
         output.WriteUInt32( _sectionOffset );
         output.WriteInt32( _sectionCountA );
         output.WriteInt32( _pageCount );
         output.WriteUInt32( _objectIdSectionIndex );
         output.WriteUInt32( _objectMapSectionIndex );
         output.WriteUInt32( _classSectionIndex );
         output.WriteUInt32( _trailingIndex );
         output.WriteInt32( _trailerSize );
      }

      /// <summary>
      /// The defaults pass every check in WriteTo, so a fresh header can be written once Write has
      /// filled in the offsets and indexes.
      /// </summary>
      private uint _signature = DSC_SENTINEL;
      private int _pageSize = RECORD_COUNT_MAX;
      private int _version = 2;
      private int _subVersion = MAP_VERSION;
      private int _headerFlagA;
      private int _headerFlagB = 1;
      /// <summary>
      /// The default of 128 equals the size of the space Write reserves for the header, but
      /// WriteHeaderMap replaces it with the page table's real offset.
      /// </summary>
      private uint _sectionOffset = 128;
      private int _sectionCountA;
      private int _pageCount;
      private uint _objectIdSectionIndex;
      private uint _objectMapSectionIndex;
      private uint _classSectionIndex;
      private uint _trailingIndex;
      private int _trailerSize;
      private const uint DSC_SENTINEL = 0x6472616A;
      private const int MAP_VERSION = 2;
      private const int RECORD_COUNT_MAX = 128;
   }
}
