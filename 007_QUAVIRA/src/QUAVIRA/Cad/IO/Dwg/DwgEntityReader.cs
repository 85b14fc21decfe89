/*
 * Reads the objects of a DWG file one at a time from a queue of handles, finds each one's offset
 * in a handle map, and dispatches it by type code to a registered object reader. For each object,
 * ReadObjectType must run first: it decodes the object's size header and fills pooled bit readers
 * with the object's bytes, which the handlers then reach through the stream properties. Files
 * newer than Dxf21 split each object into data, string and handle areas, each read by its own
 * reader and joined in a composite; older files use one reader for all three. Types with no reader
 * are counted and named at the end, and references are passed with their callbacks to the reader
 * context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.IO;

namespace QUAVIRA.Cad.IO.Dwg
{
    /// <summary>
    /// Represents the object reader state.
    /// </summary>
    internal partial class DwgEntityReader
    {
        private DwgReader dwgReader;
        private ReadConfig config;
        private DxfReaderBase context;
        private DxfModel model;
        private DwgBitReader mainReader;
        private PagedMemoryStream pagedStream;
        /// <summary>
        /// Reader given to object handlers: for files after Dxf21 it is a composite of the data,
        /// string and handle readers; for older files it is the single pooled reader.
        /// </summary>
        private DwgBitReader GeometryReader;
        private DwgBitReader bitReader;
        private DwgBitReader stringReader;
        private DwgBitReader handleReader;
        /// <summary>
        /// The three pooled readers are created once in the constructor and refilled from each
        /// object's bytes in ReadObjectType.
        /// </summary>
        private DwgBitReader dataStreamPool;
        private DwgBitReader secondaryStringReader;
        private DwgBitReader handleStreamPool;
        /// <summary>
        /// Maps each handle to an entry that holds the object's offset; entries that already have a
        /// builder are skipped by ReadAllObjects.
        /// </summary>
        private Dictionary<ulong, HandleEntry> objectMap;
        /// <summary>
        /// Type codes below 500 are looked up here; codes of 500 and above are looked up in
        /// customTypeHandlers.
        /// </summary>
        private Dictionary<short, ObjectReader> fixedTypeHandlers;
        private Dictionary<short, ObjectReader> customTypeHandlers;
        private HandleEntry currentEntry;
        private long objectEnd;
        private short classNumber;
        private uint objectSize;
        /// <summary>
        /// Bit count of the data and string areas together, that is, the object's bits minus the
        /// handle area bits.
        /// </summary>
        private uint dataSize;
        /// <summary>
        /// Bit offset where the string area starts, as returned by the string reader; it also
        /// becomes the end of the data area.
        /// </summary>
        private uint DataSize;
        private uint handleAreaSize;
        private uint stringLength;
        /// <summary>
        /// Holds one tally per unsupported type code.
        /// </summary>
        private Dictionary<short, UnsupportedObject> unsupportedObjects;
        /// <summary>
        /// Runs after the size header is read and before the object's bytes are copied. It defaults
        /// to DoNothing, so it can be invoked without a null check.
        /// </summary>
        private Action prepareCallback;

        public DwgEntityReader(DwgReader dwgReader, DxfReaderBase dxfReader, DwgBitReader mainReader, Dictionary<ulong, HandleEntry> handles)
        {
            fixedTypeHandlers = new Dictionary<short, ObjectReader>();
            customTypeHandlers = new Dictionary<short, ObjectReader>();
            unsupportedObjects = new Dictionary<short, UnsupportedObject>();
            prepareCallback = DoNothing;
            this.dwgReader = dwgReader;
            config = dwgReader.Config;
            context = dxfReader;
            model = dxfReader.Model;
            this.mainReader = mainReader;
            objectMap = handles;

            // Handlers are registered here, before any object is read. The pooled readers get no
            // stream now and are filled for each object.
            RegisterObjectReaders();
            dataStreamPool = CreateSection(null, true);
            secondaryStringReader = CreateSection(null, true);
            handleStreamPool = CreateSection(null, true);
        }

        public DxfModel Model
        {
            get
            {
                return model;
            }
        }

        public DxfReaderBase Context
        {
            get
            {
                return context;
            }
        }

        public DwgBitReader Section
        {
            get
            {
                return mainReader;
            }
        }
        public DwgBitReader CurrentStream
        {
            get
            {
                return GeometryReader;
            }
        }
        public DwgBitReader DataStream
        {
            get
            {
                return bitReader;
            }
        }
        public DwgBitReader HandleStream
        {
            get
            {
                return handleReader;
            }
        }
        public DwgBitReader TextStream
        {
            get
            {
                return stringReader;
            }
        }
        public DxfVersion FileVersion
        {
            get
            {
                return context.Version;
            }
        }
        public uint ObjectSize
        {
            get
            {
                return objectSize;
            }
        }
        public long ObjectEnd
        {
            get
            {
                return objectEnd;
            }
        }

        public uint StringStart
        {
            get
            {
                // Only the branch for versions after Dxf21 sets this value.
                return DataSize;
            }
        }

        public uint HandleAreaSize
        {
            get
            {
                return handleAreaSize;
            }
        }
        public uint StringLength
        {
            get
            {
                return stringLength;
            }
        }

        /// <summary>
        /// The preparation callback until one is set: nothing to prepare.
        /// </summary>
        private static void DoNothing()
        {
        }

        public Action PrepareCallback
        {
            get
            {
                return prepareCallback;
            }
            set
            {
                prepareCallback = value;
            }
        }
        
        /// <summary>
        /// Reads all objects.
        /// </summary>
        /// <param name="progressHandler"> Progress handler. </param>
        public void ReadAllObjects(ProgressEventHandler progressHandler)
        {
            int processed = 0;
            int countdown = 50;
            progressHandler.Invoke(this, new ProgressEventArgs(0.0f));
            // The loop ends only when the handle queue is empty. Handles missing from the map
            // produce no read.
            while (dwgReader.HandleQueue.Count > 0)
            {
                ulong handle = dwgReader.HandleQueue.Dequeue();
                // An entry with a builder has already been read, so only entries without one are
                // processed.
                if(objectMap.TryGetValue(handle, out HandleEntry entry) && entry.Builder == null)
                {
                    currentEntry = entry;
                    long offset = entry.Offset;
                    mainReader.Position = offset;
                    // Drops the previous object's readers before the next header sets new ones.
                    ClearStreams();
                    short objectType = ReadObjectType();
                    ObjectReader reader;
                    // Custom class numbers start at 500. For example, type 501 is looked up among
                    // the custom handlers, and type 40 among the fixed ones.
                    if(objectType >= 500)
                        customTypeHandlers.TryGetValue(objectType, out reader);
                    else
                        fixedTypeHandlers.TryGetValue(objectType, out reader);
                    if(reader != null)
                        reader.Invoke();
                    else
                        CountUnsupportedObject(objectType);
                    // The paged stream created by ReadObjectType is disposed after every object,
                    // including objects of unsupported types.
                    pagedStream.Dispose();
                    processed++;
                    // Progress is reported every 50 objects as the number read over the map size.
                    // For example, 100 objects read from a 400-entry map reports 0.25. Skipped
                    // handles are not counted, so the final ratio can stay below 1.
                    if(--countdown == 0)
                    {
                        progressHandler.Invoke(this, new ProgressEventArgs((float)processed / (float)objectMap.Count));
                        countdown = 50;
                    }
                }
            }

            // Block linking and naming the unsupported types run only after the queue is empty.
            LinkBlockEntities();
            FinalizeUnsupportedObjects();
        }

        public void AddBuilder(HandledObjectBuilder builder)
        {
            context.EntityBuilders.Add(builder);
        }

        public void ReadObjectReference(Action<DxfObjectReference> resolve)
        {
            context.AddReferenceResolution(ReadHandleReference(), resolve);
        }

        public void ReadTypedReference(ulong baseHandle, Action<DxfObjectTypedReference> resolve)
        {
            // The handle is read relative to baseHandle from the composite reader, which also
            // gives the reference type used to register the resolution.
            ulong handle = GeometryReader.ReadHandleReference(baseHandle, true, out ReferenceType referenceType);
            context.AddTypedReferenceResolution(referenceType, handle, resolve);
        }
        public void ReadTypedReferenceWithType(ulong baseHandle, Action<DxfObjectTypedReference> resolve, out ReferenceType referenceType)
        {
            ulong handle = GeometryReader.ReadHandleReference(baseHandle, true, out referenceType);
            context.AddTypedReferenceResolution(referenceType, handle, resolve);
        }

        internal void ClearStreams()
        {
            GeometryReader = null;
            bitReader = null;
            stringReader = null;
            handleReader = null;
        }

        private void CountUnsupportedObject(short objectType)
        {
            // The first occurrence of a type creates its record, and every occurrence adds one to
            // its count.
            if (!unsupportedObjects.TryGetValue(objectType, out UnsupportedObject unsupportedObject))
            {
                unsupportedObject = new UnsupportedObject();
                unsupportedObject.DwgObjectType = objectType;
                unsupportedObjects.Add(objectType, unsupportedObject);
            }
            unsupportedObject.Count += 1U;
        }

        private void FinalizeUnsupportedObjects()
        {
            foreach (UnsupportedObject unsupportedObject1 in unsupportedObjects.Values)
            {
                // A name is taken from the model class with the matching number when one exists;
                // otherwise three fixed type codes get names from the lookup table, and any other
                // type keeps an unset name.
                DxfClass withClassNumber = model.Classes.GetClassWithClassNumber(unsupportedObject1.DwgObjectType);
                if (withClassNumber != null)
                {
                    unsupportedObject1.Name = withClassNumber.DxfName;
                }
                else
                {
                    switch (unsupportedObject1.DwgObjectType)
                    {
                        case 33:
                            unsupportedObject1.Name = StringLookup.GetString(79008);
                            break;
                        case 39:
                            unsupportedObject1.Name = StringLookup.GetString(78990);
                            break;
                        case 74:
                            unsupportedObject1.Name = StringLookup.GetString(78985);
                            break;
                    }
                }
                model.UnsupportedObjects.Add(unsupportedObject1);
            }
        }

        /// <summary>
        /// Reads the header of the current object and prepares the streams
        /// for reading its data.
        /// </summary>
        /// <returns> The DWG object type. </returns>
        internal short ReadObjectType()
        {
            // The size header is read through this wrapper over the main stream, not through the
            // bit reader.
            CompressedWriter memoryStreamReader = new CompressedWriter(mainReader.BaseStream, 49345);
            // The object size is in bytes.
            objectSize = (uint)DwgPrimitiveCodec.ReadModularInt(memoryStreamReader);
            short objectType = -1;
            // The upper bound keeps objectSize * 8 from overflowing uint. For example, 100 bytes
            // gives 800 bits.
            if(objectSize > 0U && objectSize <= uint.MaxValue / 8U)
            {
                uint bitCount = objectSize * 8U;
                if (context.Version > DxfVersion.Dxf21)
                {
                    ulong rawHandleAreaSize = DwgPrimitiveCodec.ReadUnsignedLongVarint(memoryStreamReader);
                    // The handle area must leave at least one bit for data. For example, 160
                    // handle bits in an 800-bit object leaves dataSize at 640.
                    if (rawHandleAreaSize >= bitCount)
                        throw new Exception(StringLookup.GetString(78956));
                    handleAreaSize = (uint)rawHandleAreaSize;
                    dataSize = bitCount - handleAreaSize;
                    // The callback runs before the paged stream is created from the wrapper.
                    prepareCallback.Invoke();
                    pagedStream = StreamHelpers.CreatePagedStream(memoryStreamReader, objectSize, dwgReader.MemoryPageCache);
                    bitReader = dataStreamPool;
                    bitReader.WriteFromStream(pagedStream, dataSize);
                    handleReader = handleStreamPool;
                    // The handle reader is loaded with all of the object's bits and then
                    // positioned at dataSize, so it reads only the trailing handle area.
                    handleReader.WriteFromStream(StreamHelpers.ClonePagedStream(pagedStream), bitCount);
                    handleReader.SetPosition(dataSize);
                    stringReader = secondaryStringReader;
                    // The string reader gets its own clone of the paged stream, so its position is
                    // independent of the data reader.
                    stringReader.WriteFromStream(StreamHelpers.ClonePagedStream(pagedStream), dataSize);
                    // The position returned after advancing to the last data bit becomes the
                    // string start. If it returned 500 with dataSize at 640, the data area would
                    // end at bit 500 and the string area would be 140 bits long.
                    DataSize = (uint)stringReader.AdvancePosition(dataSize - 1U);
                    bitReader.DataEnd = DataSize;
                    stringLength = dataSize - DataSize;
                    // Handlers read through this composite, which joins the data, string and
                    // handle readers.
                    GeometryReader = new CompositeSectionStream(bitReader, stringReader, handleReader);
                } 
                else
                {
                    prepareCallback.Invoke();
                    pagedStream = StreamHelpers.CreatePagedStream(memoryStreamReader, objectSize, dwgReader.MemoryPageCache);
                    // Older versions keep data, strings and handles in one stream, so all three
                    // reader roles share this reader and there is no separate handle reader.
                    GeometryReader = dataStreamPool;
                    dataStreamPool.WriteFromStream(pagedStream, bitCount);
                    bitReader = GeometryReader;
                    stringReader = GeometryReader;
                    handleReader = null;
                }
                // The bit position is saved before the type is read, so objectEnd holds the start
                // of the type field.
                objectEnd = bitReader.GetBitPosition();
                objectType = bitReader.ReadRawInt16();
            }
            else
                throw new Exception(StringLookup.GetString(78956));
            _ = memoryStreamReader.Crc;
            // Saves the main reader's position, jumps past the object's bytes, reads and discards
            // a 16-bit value from the base stream, and then restores the saved position.
            long position = mainReader.Position;
            mainReader.Position += objectSize;
            StreamHelpers.ReadUInt16(mainReader.BaseStream);
            mainReader.Position = position;
            // The type code is kept in classNumber for use after this method returns.
            classNumber = objectType;
            return objectType;
        }

        private DwgBitReader CreateSection(Stream stream, bool flag)
        {
            // Each reader is built for the file version and takes the main reader's text encoding,
            // so strings in every section decode the same way.
            DwgBitReader reader = DwgPrimitiveReader.Create(context.Version, dwgReader, stream, flag);
            reader.TextEncoding = mainReader.TextEncoding;
            return reader;
        }
    }
}
