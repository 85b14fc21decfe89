/*
 * Serializes a CAD model into DWG object records by writing bit-packed fields through a shared
 * DwgBitWriter into an in-memory buffer. WriteDocument runs in a fixed order: an optional leading
 * Int32 for versions above Dxf15, an index of inserts per referenced block for Dxf15 and later,
 * the table controls with their records, the blocks, and finally every object queued while
 * references were written. Each record is bracketed by WriteObject(typeCode, obj, false) and
 * WriteObjectRecord(obj), and its field order changes with the drawing version. Referenced
 * DxfObjects are queued at most once through EnqueueObject, which is also handed to the container
 * writer as a callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Text;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Dwg
{
    internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
    {
        private DxfWriter2 context;
        private Stream stream;
        private Encoding encoding;
        private DxfModel model;
        private DxfHeader header;
        /// <summary>
        /// Scratch buffer that the bit writer created in the constructor writes records into.
        /// </summary>
        private MemoryStream entityBuffer;
        private DwgBitWriter writer;
        private MemoryStream dataBuffer;
        private DwgStreamWriter dataWriter;
        private DxfVersion version;
        private int codePage;
        private bool handlesContiguous;
        /// <summary>
        /// Despite its name, this holds the handle of the anonymous block stored under
        /// DxfBlock.ModelSpaceName, or 31 when no such block exists; GetBlockKind compares it
        /// against the current block to detect model space.
        /// </summary>
        private ulong paperSpaceHandle;
        private DxfBlock currentBlock;
        private IDxfHandledObject currentHandledObject;
        private DxfEntity previousEntity;
        private DxfEntity nextEntity;
        private SabVersionVisitor entityFilter;
        private ClassNumberRegistry objectTable;
        /// <summary>
        /// Built only by WriteDocument for Dxf15 and later, and stays null for older versions;
        /// WriteBlock reads it only under the same version test.
        /// </summary>
        private Dictionary<DxfBlock, List<DxfInsert>> insertsByBlock;
        private DwgTracer recordState;
        /// <summary>
        /// Handle-to-object map filled by RegisterHandle; a second object with an
        /// already-registered handle makes RegisterHandle throw.
        /// </summary>
        private Dictionary<ulong, DxfHandledObject> handleMap = new Dictionary<ulong, DxfHandledObject>();
        /// <summary>
        /// Records every object ever queued, so an object that has already been dequeued and
        /// written is not queued a second time.
        /// </summary>
        private readonly HashSet<DxfObject> visitedObjects = new HashSet<DxfObject>();
        /// <summary>
        /// Objects found through references and still waiting to be written; WriteObjectQueue
        /// drains it after tables and blocks.
        /// </summary>
        private Queue<DxfObject> objectQueue = new Queue<DxfObject>();
        /// <summary>
        /// Exposed through PendingRecords.
        /// </summary>
        private List<HandleOffset> objectLocations = new List<HandleOffset>();
        private Dictionary<DxfBlock, List<DxfEntity>> blockEntities = new Dictionary<DxfBlock, List<DxfEntity>>();

        /// <summary>
        /// Everything is derived from the filer's model header: version, text encoding and
        /// code-page index, plus a bit writer and a separate data stream writer, each over its own
        /// 1000-byte initial buffer.
        /// </summary>
        public DwgEntityWriter(DxfWriter2 filer, Stream stream)
        {
            this.context = filer;
            this.stream = stream;
            this.model = filer.Model;
            this.objectTable = filer.HandleRegistry;
            this.version = this.model.Header.AcadVersion;
            this.header = this.model.Header;
            this.entityBuffer = new MemoryStream(1000);
            this.encoding = Encodings.GetEncoding((int)this.model.Header.DrawingCodePage);
            // The container writer receives EnqueueObject as its callback, so objects referenced
            // through it are queued just as they are by the Write*Link helpers below.
            this.writer = DwgWriterBase.CreateContainerWriterWithCallback(this.version, this.entityBuffer, this.encoding, this.EnqueueObject);
            this.dataBuffer = new MemoryStream(1000);
            this.dataWriter = new DwgStreamWriter(this.dataBuffer, this.model.Header.AcadVersion, this.encoding, this.model.Header.DrawingCodePage);
            this.entityFilter = new SabVersionVisitor(this.model.Header.AcadVersion);
            this.codePage = CodePageTable.GetCodePageIndex(this.model.Header.DrawingCodePage);
            // The model-space block is looked up among the anonymous blocks; if it is missing, the
            // fallback handle 31 is used instead.
            if (this.model.AnonymousBlocks.TryGetValue(DxfBlock.ModelSpaceName, out DxfBlock block)) {
                this.paperSpaceHandle = block.Handle;
            } else {
                this.paperSpaceHandle = 31ul;
            }
        }
        public DxfWriter2 Document
        {
            get { return this.context; }
        }
        public DxfModel Model
        {
            get { return this.model; }
        }
        public DxfBlock CurrentBlock
        {
            get { return this.currentBlock; }
            set { this.currentBlock = value; }
        }
        public ulong PaperSpaceHandle
        {
            get { return this.paperSpaceHandle; }
        }
        public List<HandleOffset> PendingRecords
        {
            get { return this.objectLocations; }
        }
        /// <summary>
        /// Replacing this writer sends every later field write, including those in the helper
        /// methods, to the new writer.
        /// </summary>
        public DwgBitWriter RecordWriter
        {
            get { return this.writer; }
            set { this.writer = value; }
        }
        public ClassNumberRegistry ObjectTable
        {
            get { return this.objectTable; }
        }
        public DxfVersion Version
        {
            get { return this.version; }
        }
        internal DwgTracer RecordState
        {
            get { return this.recordState; }
            set { this.recordState = value; }
        }
        /// <summary>
        /// The order matters: WriteBlock needs insertsByBlock for Dxf15 and later, and
        /// WriteObjectQueue must run last so it picks up every object enqueued while tables and
        /// blocks were written.
        /// </summary>
        public void WriteDocument()
        {
            if (this.version > DxfVersion.Dxf15) {
                // This Int32 goes straight to the output stream through a fresh binary stream,
                // ahead of any record.
                DwgBinaryStream.Create(this.stream, this.version, this.encoding).WriteInt32(3530);
            }
            // The index covers both named and anonymous blocks, so inserts placed inside anonymous
            // blocks are counted too.
            if (this.version >= DxfVersion.Dxf15) {
                this.insertsByBlock = new Dictionary<DxfBlock, List<DxfInsert>>();
                foreach (DxfBlock block in this.model.Blocks) {
                    this.IndexInsertsByBlock(block);
                }
                foreach (DxfBlock block2 in this.model.AnonymousBlocks) {
                    this.IndexInsertsByBlock(block2);
                }
            }
            this.WriteTables();
            this.WriteBlocks();
            this.WriteObjectQueue();
        }
        /// <summary>
        /// Groups the inserts found directly in a block's entities under the block they reference;
        /// for example, if block A holds two inserts of block B, insertsByBlock[B] gains both.
        /// Inserts whose Block is null are skipped, and nested blocks are reached only because
        /// WriteDocument calls this for every block.
        /// </summary>
        void IndexInsertsByBlock(DxfBlock a)
        {
            foreach (DxfEntity b in a.Entities) {
                DxfInsert c = b as DxfInsert;
                if (c != null && c.Block != null) {
                    List<DxfInsert> d;
                    if (!this.insertsByBlock.TryGetValue(c.Block, out d)) {
                        d = new List<DxfInsert>();
                        this.insertsByBlock.Add(c.Block, d);
                    }
                    d.Add(c);
                }
            }
        }
        /// <summary>
        /// Assigns a handle through the model first, then registers it; Dictionary.Add throws
        /// ArgumentException when the handle is already present, which is turned into a descriptive
        /// exception.
        /// </summary>
        internal void RegisterHandle(DxfHandledObject a)
        {
            this.context.Model.AssignHandle(a);
            try {
                this.handleMap.Add(a.Handle, a);
            } catch (ArgumentException) {
                StringBuilder b = new StringBuilder();
                // The message names the object's type and handle, then adds its soft owner and the
                // type of the object that already holds the handle, where these are known.
                b.Append($"{"Object reference "}{a.GetType()}{", handle "}{a.Handle}{", outside hierarchy."}");
                DxfHandledObject c = a.OwnerObjectSoftReference as DxfHandledObject;
                if (c != null) {
                    b.Append($"{" Present in "}{c.GetType()}{", handle "}{c.Handle}{"."}");
                }
                DxfHandledObject d;
                if (this.handleMap.TryGetValue(a.Handle, out d) && d != a) {
                    b.Append($"{" Present in "}{d.GetType()}");
                    DxfHandledObject e = d.OwnerObjectSoftReference as DxfHandledObject;
                    if (e != null) {
                        b.Append($"{", handle "}{e}{", handle "}{e.Handle}");
                    }
                    b.Append('.');
                }
                Exception f = new Exception(b.ToString());
                // The exception's Data carries the offending object and, when it differs, the
                // object already registered, so callers can inspect both.
                f.Data["DxfHandledObject"] = a;
                if (d != a) {
                    f.Data["ConflictingObject"] = d;
                }
                throw f;
            }
        }
        /// <summary>
        /// Writes a Record trace entry for the given value on the main writer's tracer, and also on
        /// the data and handle writers' tracers when those writers are separate objects with their
        /// own tracer; nothing is traced when the main writer has no tracer.
        /// </summary>
        internal void AppendRecordToAll(object a)
        {
            DwgWriterBase b = (DwgWriterBase)this.writer.MainWriter;
            DwgTracer c = b.Tracer;
            if (c != null) {
                c.WriteEntry(DwgTraceKind.Record, a);
                c.EndEntry();
                if (this.writer.DataWriter != null && writer.DataWriter != b) {
                    DwgTracer fixupAuditWriter = ((DwgWriterBase)this.writer.DataWriter).Tracer;
                    if (fixupAuditWriter != null) {
                        fixupAuditWriter.WriteEntry(DwgTraceKind.Record, a);
                        fixupAuditWriter.EndEntry();
                    }
                }
                if (this.writer.HandleWriter != null && writer.HandleWriter != b) {
                    DwgTracer virtualFixupAuditWriter = ((DwgWriterBase)this.writer.HandleWriter).Tracer;
                    if (virtualFixupAuditWriter != null) {
                        virtualFixupAuditWriter.WriteEntry(DwgTraceKind.Record, a);
                        virtualFixupAuditWriter.EndEntry();
                    }
                }
            }
        }
        /// <summary>
        /// Writes a hard ownership reference and queues the target if it is a DxfObject; other
        /// handled objects are only referenced.
        /// </summary>
        internal void WriteHandleLink(IDxfHandledObject value)
        {
            this.writer.WriteHardOwnershipReference(value);
            DxfObject obj = value as DxfObject;
            if (obj != null) {
                this.EnqueueObject(obj);
            }
        }
        /// <summary>
        /// Writes a soft pointer reference, queuing DxfObject targets like the other link helpers.
        /// </summary>
        internal void WriteSoftOwner(IDxfHandledObject value)
        {
            this.writer.WriteSoftPointerReference(value);
            DxfObject obj = value as DxfObject;
            if (obj != null) {
                this.EnqueueObject(obj);
            }
        }
        /// <summary>
        /// Writes a soft ownership reference, queuing DxfObject targets.
        /// </summary>
        internal void WriteBlockRecord(IDxfHandledObject value)
        {
            this.writer.WriteSoftOwnershipReference(value);
            DxfObject obj = value as DxfObject;
            if (obj != null) {
                this.EnqueueObject(obj);
            }
        }
        /// <summary>
        /// Writes a hard pointer reference, queuing DxfObject targets.
        /// </summary>
        internal void WriteEntityLink(IDxfHandledObject value)
        {
            this.writer.WriteHardPointerReference(value);
            DxfObject obj = value as DxfObject;
            if (obj != null) {
                this.EnqueueObject(obj);
            }
        }
        /// <summary>
        /// HashSet.Add returns false for an object seen before, so each object enters the queue at
        /// most once across the whole write; null is ignored.
        /// </summary>
        internal void EnqueueObject(DxfObject a)
        {
            if (a != null && this.visitedObjects.Add(a)) {
                this.objectQueue.Enqueue(a);
            }
        }
        /// <summary>
        /// Writes text in chunks of at most 4096 characters, each passed through EncryptSat and
        /// preceded by its BitLong length, then ends with a zero length. For example, 10000
        /// characters give chunks of 4096, 4096 and 1808, followed by 0. An empty string still
        /// writes one zero-length chunk before the terminator, because the loop runs at least once.
        /// </summary>
        void WriteAsciiText(string a)
        {
            int num = a.Length;
            int num2 = 0;
            do {
                int num3 = ((num2 + 4096 >= num) ? (num - num2) : 4096);
                // ASCII encoding gives one byte per character, so num3 is also the byte length
                // passed to EncryptSat and written as the chunk length.
                byte[] data = Encodings.Ascii.GetBytes(a.Substring(num2, num3));
                DxfModelerGeometry.EncryptSat(data, 0, num3);
                this.writer.WriteBitLong(num3);
                this.writer.WriteBytes(data);
                num2 += 4096;
            }
            while (num2 < num);
            this.writer.WriteBitLong(0);
        }
        /// <summary>
        /// Returns Unknown while a handled object is current. Otherwise it requires a non-null
        /// currentBlock and checks it against the model-space handle first, then the model's
        /// paper-space block.
        /// </summary>
        BlockKind GetBlockKind()
        {
            if (this.currentHandledObject != null) {
                return BlockKind.Unknown;
            }
            if (this.currentBlock.Handle == this.paperSpaceHandle) {
                return BlockKind.Model;
            }
            if (this.currentBlock == this.model.PaperSpaceBlock) {
                return BlockKind.Paper;
            }
            return BlockKind.Unknown;
        }
        /// <summary>
        /// Tables are written in a fixed order, each control object followed by its records; layers
        /// write their records through DxfLayer.WriteReferences rather than a method here.
        /// </summary>
        void WriteTables()
        {
            this.WriteBlockControl();
            foreach (DxfBlock block in this.model.Blocks) {
                this.WriteBlock(block);
            }
            foreach (DxfBlock block2 in this.model.AnonymousBlocks) {
                this.WriteBlock(block2);
            }
            this.WriteLayerControl();
            foreach (DxfLayer layer in this.model.Layers) {
                layer.WriteReferences(this, false);
            }
            this.WriteTextStyleControl();
            foreach (DxfTextStyle textStyle in this.model.TextStyles) {
                this.WriteTextStyle(textStyle);
            }
            this.WriteLineTypeControl();
            foreach (DxfLineType lineType in this.model.LineTypes) {
                this.WriteLineType(lineType);
            }
            this.WriteViewControl();
            foreach (DxfView view in this.model.Views) {
                this.WriteView(view);
            }
            this.WriteUcsControl();
            foreach (DxfUcs ucs in this.model.UcsCollection) {
                this.WriteUcs(ucs);
            }
            this.WriteVPortTable();
            foreach (DxfVPort vport in this.model.VPorts) {
                this.WriteVPort(vport);
            }
            this.WriteAppIdTable();
            foreach (DxfAppId appId in this.model.AppIds) {
                this.WriteAppId(appId);
            }
            this.WriteDimensionStyleTable();
            foreach (DxfDimensionStyle dimensionStyle in this.model.DimensionStyles) {
                this.WriteDimensionStyle(dimensionStyle);
            }
            // Viewport entity headers exist only for Dxf12 through Dxf15. Each header is written
            // with the following header as its link only when it has a Viewport, and the last gets
            // null. For example, with H0, H1 and H2 where H1 has no Viewport, H0 links to H1 while
            // H1 and H2 link to null.
            if (this.version >= DxfVersion.Dxf12 && this.version <= DxfVersion.Dxf15) {
                this.WriteViewportTable();
                DxfViewportEntityHeader previous = null;
                DxfViewportEntityHeader current = null;
                for (int i = 0; i < this.model.ViewportEntityHeaders.Count; i++) {
                    current = this.model.ViewportEntityHeaders[i];
                    if (previous != null) {
                        this.WriteViewportEntityHeader(previous, previous.Viewport != null ? current : null);
                    }
                    previous = current;
                }
                if (current != null) {
                    this.WriteViewportEntityHeader(current, null);
                }
            }
        }
        /// <summary>
        /// Block control, type code 48: entry count, null owner, extension dictionary, soft
        /// ownership list of ordinary blocks, then the two special blocks as hard ownership
        /// references.
        /// </summary>
        void WriteBlockControl()
        {
            this.WriteObject(48, this.model.BlockRecordTable, false);
            bool flag = (int)(this.version) > 27;
            // The count matches the entries written below when both special blocks are present.
            // With 8 blocks in total, the newer layout writes 7 (6 ordinary plus one null entry),
            // and the older layout writes 6.
            this.writer.WriteBitLong(this.model.Blocks.Count + this.model.AnonymousBlocks.Count - (flag ? 1 : 2));
            this.writer.WriteHardPointerReference(null);
            this.WriteExtensionDictionary(this.model.BlockRecordTable.ExtensionDictionary);
            foreach (DxfBlock dxfBlock in this.model.Blocks) {
                // The special blocks are excluded case-insensitively here and are written
                // separately at the end of the record.
                if (string.Compare(dxfBlock.Name, "*Paper_Space", StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(dxfBlock.Name, "*Model_Space", StringComparison.InvariantCultureIgnoreCase) != 0) {
                    this.writer.WriteSoftOwnershipReference(dxfBlock);
                }
            }
            foreach (DxfBlock dxfBlock2 in this.model.AnonymousBlocks) {
                if (string.Compare(dxfBlock2.Name, "*Paper_Space", StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(dxfBlock2.Name, "*Model_Space", StringComparison.InvariantCultureIgnoreCase) != 0) {
                    this.writer.WriteSoftOwnershipReference(dxfBlock2);
                }
            }
            if (flag) {
                this.writer.WriteSoftOwnershipReference(null);
            }
            // These lookups use the exact names "*Paper_Space" and "*Model_Space".
            this.writer.WriteHardOwnershipReference(this.model.AnonymousBlocks["*Paper_Space"]);
            this.writer.WriteHardOwnershipReference(this.model.AnonymousBlocks["*Model_Space"]);
            this.WriteObjectRecord(this.model.BlockRecordTable);
        }
        /// <summary>
        /// Block record, type code 49. The stored name depends on the block kind. A layout block is
        /// cut before its first digit, so "*Paper_Space0" becomes "*Paper_Space". A starred
        /// anonymous block keeps only its first two characters, so "*U12" becomes "*U". Any other
        /// block keeps its full name.
        /// </summary>
        void WriteBlock(DxfBlock a)
        {
            this.WriteObject(49, a, false);
            string value;
            if (a.Layout != null) {
                int num = a.Name.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                if (num >= 0) {
                    value = this.EncodeString(a.Name.Substring(0, num));
                } else {
                    value = this.EncodeString(a.Name);
                }
            } else if (a.IsAnonymous && a.Name != null && a.Name.Length >= 2 && a.Name.StartsWith("*")) {
                value = this.EncodeString(a.Name.Substring(0, 2));
            } else {
                value = this.EncodeString(a.Name);
            }
            // Before Dxf21 the name goes first in the record; from Dxf21 it is written later with
            // the other strings.
            if (this.version < DxfVersion.Dxf21) {
                this.writer.WriteString(value);
            }
            this.WriteTableRecordHeader(a);
            this.writer.WriteBit(a.IsAnonymous);
            this.writer.WriteBit(a.HasAttributeDefinitions());
            this.writer.WriteBit(a.IsExternalReference);
            this.writer.WriteBit(a.IsXRefOverlay);
            if (this.version >= DxfVersion.Dxf15) {
                this.writer.WriteBit(a.IsExternalReferenceUnloaded);
            }
            // The entity list is fetched once and reused for the count, the first and last
            // pointers, and the owned-entity references, so all three stay consistent.
            List<DxfEntity> listexternalEntities = this.GetBlockEntities(a);
            if (this.version >= DxfVersion.Dxf18 && !a.IsExternalReference && !a.IsXRefOverlay) {
                this.writer.WriteBitLong(listexternalEntities.Count);
            }
            this.writer.WriteBitPoint3D(a.BasePoint);
            if (this.version < DxfVersion.Dxf21) {
                this.writer.WriteString(a.ExternalReference);
            }
            List<DxfInsert> list = null;
            // Inserts referencing this block are encoded as one byte of 1 per insert and a closing
            // 0. The hard pointers at the end of the record follow the same list order, so the two
            // must stay aligned.
            if (this.version >= DxfVersion.Dxf15) {
                if (this.insertsByBlock.TryGetValue(a, out list)) {
                    for (int i = 0; i < list.Count; i++) {
                        this.writer.WriteByte(1);
                    }
                }
                this.writer.WriteByte(0);
                if (this.version < DxfVersion.Dxf21) {
                    this.writer.WriteString(a.Description);
                }
                this.writer.WriteBitLong(0);
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteBitShort((short)a.BlockUnits);
                this.writer.WriteBit(a.Explodable);
                this.writer.WriteByte((byte)(a.ScaleUniformly ? 1 : 0));
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteString(value);
                this.writer.WriteString(a.ExternalReference);
                this.writer.WriteString(a.Description);
            }
            this.WriteSoftPointer(a, this.model.BlockRecordTable);
            this.WritePersistentReactors(a);
            this.WriteExtensionDictionary(a.ExtensionDictionary);
            this.writer.WriteSoftPointerReference(null);
            this.writer.WriteHardOwnershipReference(a.BlockBegin);
            // Dxf12 to Dxf15 store only the first and last entity, or two nulls for an empty
            // block; Dxf18 and later store every entity as a hard ownership reference.
            if (this.version >= DxfVersion.Dxf12 && this.version <= DxfVersion.Dxf15 && !a.IsExternalReference && !a.IsXRefOverlay) {
                if (listexternalEntities.Count > 0) {
                    this.writer.WriteHardPointerReference(listexternalEntities[0]);
                    this.writer.WriteHardPointerReference(listexternalEntities[listexternalEntities.Count - 1]);
                } else {
                    this.writer.WriteHardPointerReference(null);
                    this.writer.WriteHardPointerReference(null);
                }
            }
            if (this.version >= DxfVersion.Dxf18 && !a.IsExternalReference && !a.IsXRefOverlay) {
                foreach (DxfEntity entity in listexternalEntities) {
                    this.writer.WriteHardOwnershipReference(entity);
                }
            }
            this.writer.WriteHardOwnershipReference(a.BlockEnd);
            if (this.version >= DxfVersion.Dxf15) {
                if (list != null) {
                    foreach (DxfInsert insert in list) {
                        this.writer.WriteHardPointerReference(insert);
                    }
                }
                this.writer.WriteSoftPointerReference(a.Layout);
            }
            this.WriteObjectRecord(a);
        }
        /// <summary>
        /// Layer control, type code 50: layer count, null owner, extension dictionary, and one soft
        /// ownership reference per layer.
        /// </summary>
        void WriteLayerControl()
        {
            this.WriteObject(50, this.model.LayerTable, false);
            this.writer.WriteBitLong(this.model.Layers.Count);
            this.writer.WriteHardPointerReference(null);
            this.WriteExtensionDictionary(this.model.LayerTable.ExtensionDictionary);
            foreach (DxfLayer a in this.model.Layers) {
                this.writer.WriteHandleReference(ReferenceType.SoftOwnership, a);
            }
            this.WriteObjectRecord(this.model.LayerTable);
        }
        /// <summary>
        /// Text style control, type code 52, with the same layout as the layer control.
        /// </summary>
        void WriteTextStyleControl()
        {
            this.WriteObject(52, this.model.TextStyleTable, false);
            this.writer.WriteBitLong(this.model.TextStyles.Count);
            this.writer.WriteHardPointerReference(null);
            this.WriteExtensionDictionary(this.model.TextStyleTable.ExtensionDictionary);
            foreach (DxfTextStyle a in this.model.TextStyles) {
                this.writer.WriteHandleReference(ReferenceType.SoftOwnership, a);
            }
            this.WriteObjectRecord(this.model.TextStyleTable);
        }
        /// <summary>
        /// Text style record, type code 53; the name is encoded before Dxf21 and written unencoded
        /// after the numeric fields from Dxf21 on.
        /// </summary>
        void WriteTextStyle(DxfTextStyle a)
        {
            this.WriteObject(53, a, false);
            if (this.version < DxfVersion.Dxf21) {
                this.writer.WriteString(this.EncodeString(a.Name));
            }
            this.WriteTableRecordHeader(a);
            this.writer.WriteBit(a.IsShape);
            this.writer.WriteBit(a.IsVertical);
            this.writer.WriteBitDouble(a.FixedHeight);
            this.writer.WriteBitDouble(a.WidthFactor);
            this.writer.WriteBitDouble(a.ObliqueAngle);
            // The flags are narrowed through short to byte, so only their low 8 bits are stored.
            this.writer.WriteByte((byte)(short)a.TextGenerationFlags);
            this.writer.WriteBitDouble(a.LastHeightUsed);
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteString(a.Name);
            }
            this.writer.WriteString(a.FontFilename);
            this.writer.WriteString(a.ShxBigFontFilename);
            this.writer.WriteHardPointerReference(this.model.TextStyleTable);
            this.WritePersistentReactors(a);
            this.WriteExtensionDictionary(a.ExtensionDictionary);
            this.writer.WriteSoftPointerReference(null);
            this.WriteObjectRecord(a);
        }
        /// <summary>
        /// Line type control, type code 56. ByBlock and ByLayer are left out of the soft ownership
        /// list and written last as hard ownership references, which is why the count is reduced by
        /// 2; this assumes both are in LineTypes.
        /// </summary>
        void WriteLineTypeControl()
        {
            this.WriteObject(56, this.model.LineTypeTable, false);
            this.writer.WriteBitLong(this.model.LineTypes.Count - 2);
            this.writer.WriteHardPointerReference(null);
            this.WriteExtensionDictionary(this.model.LineTypeTable.ExtensionDictionary);
            foreach (DxfLineType a in this.model.LineTypes) {
                if (a != this.model.ByBlockLineType && a != this.model.ByLayerLineType) {
                    this.writer.WriteHandleReference(ReferenceType.SoftOwnership, a);
                }
            }
            this.writer.WriteHardOwnershipReference(this.model.ByBlockLineType);
            this.writer.WriteHardOwnershipReference(this.model.ByLayerLineType);
            this.WriteObjectRecord(this.model.LineTypeTable);
        }
        /// <summary>
        /// Line type record, type code 57: dash elements, then a padded text area holding the texts
        /// of text elements, then handles.
        /// </summary>
        void WriteLineType(DxfLineType a)
        {
            this.WriteObject(57, a, false);
            if (this.version < DxfVersion.Dxf21) {
                this.writer.WriteString(this.EncodeString(a.Name));
            }
            this.WriteTableRecordHeader(a);
            if (this.version < DxfVersion.Dxf21) {
                this.writer.WriteString(a.Description);
            }
            this.writer.WriteBitDouble(a.TotalLength);
            // A fixed byte written before the element count.
            this.writer.WriteByte(65);
            int count = a.Elements.Count;
            this.writer.WriteByte((byte)count);
            bool flag = false;
            // Each text element stores its byte offset into the text area. Dxf13 starts at 1
            // because a leading zero byte is written into the area. For example, on Dxf13 the
            // texts "GAS" and "X" in a single-byte encoding get offsets 1 and 5.
            short num = 0;
            if (this.version == DxfVersion.Dxf13) {
                num = 1;
            }
            for (int i = 0; i < count; i++) {
                DxfLineType.Element element = a.Elements[i];
                this.writer.WriteBitDouble(element.Length);
                if (element.IsText) {
                    flag = true;
                    this.writer.WriteBitShort(num);
                    num += (short)this.writer.Encoding.GetBytes(element.Text).Length;
                    num += (short)this.writer.Encoding.GetBytes("\0").Length;
                } else if (element.IsShape) {
                    this.writer.WriteBitShort(element.ShapeNumber);
                } else {
                    this.writer.WriteBitShort(0);
                }
                this.writer.WriteRawDouble(element.Offset.X);
                this.writer.WriteRawDouble(element.Offset.Y);
                this.writer.WriteBitDouble(element.Scale);
                this.writer.WriteBitDouble(element.Rotation);
                this.writer.WriteBitShort((short)element.ElementType);
            }
            // Up to Dxf18 the text area is a fixed 256 bytes: the optional Dxf13 leading zero,
            // each non-empty text with its terminator, then zero padding. For example, "GAS" alone
            // on Dxf13 uses 5 bytes and 251 zeros.
            if (this.version <= DxfVersion.Dxf18) {
                int num2 = 0;
                if (this.version == DxfVersion.Dxf13) {
                    this.writer.WriteByte(0);
                    num2++;
                }
                foreach (DxfLineType.Element element2 in a.Elements) {
                    if (element2.IsText && !string.IsNullOrEmpty(element2.Text)) {
                        byte[] bytes = this.writer.Encoding.GetBytes(element2.Text);
                        this.writer.WriteBytes(bytes);
                        byte[] bytes2 = this.writer.Encoding.GetBytes("\0");
                        this.writer.WriteBytes(bytes2);
                        num2 += bytes.Length + bytes2.Length;
                    }
                }
                while (num2 < 256) {
                    this.writer.WriteByte(0);
                    num2++;
                }
            }
            // From Dxf21 the text area is padded to 512 bytes, and it is written only when at
            // least one element is text.
            if (this.version >= DxfVersion.Dxf21 && flag) {
                int num3 = 0;
                foreach (DxfLineType.Element element3 in a.Elements) {
                    if (element3.IsText && !string.IsNullOrEmpty(element3.Text)) {
                        byte[] bytes3 = this.writer.Encoding.GetBytes(element3.Text);
                        this.writer.WriteBytes(bytes3);
                        byte[] bytes4 = this.writer.Encoding.GetBytes("\0");
                        this.writer.WriteBytes(bytes4);
                        num3 += bytes3.Length + bytes4.Length;
                    }
                }
                while (num3 < 512) {
                    this.writer.WriteByte(0);
                    num3++;
                }
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteString(a.Name);
                this.writer.WriteString(a.Description);
            }
            this.writer.WriteHardPointerReference(this.model.LineTypeTable);
            this.WritePersistentReactors(a);
            this.WriteExtensionDictionary(a.ExtensionDictionary);
            this.writer.WriteSoftPointerReference(null);
            // One text-style soft pointer is written per element, in element order, after the
            // record's other handles.
            for (int j = 0; j < count; j++) {
                this.writer.WriteSoftPointerReference(a.Elements[j].TextStyle);
            }
            this.WriteObjectRecord(a);
        }
        /// <summary>
        /// View control, type code 60, with the same layout as the layer control.
        /// </summary>
        void WriteViewControl()
        {
            this.WriteObject(60, this.model.ViewTable, false);
            this.writer.WriteBitLong(this.model.Views.Count);
            this.writer.WriteHardPointerReference(null);
            this.WriteExtensionDictionary(this.model.ViewTable.ExtensionDictionary);
            foreach (DxfView a in this.model.Views) {
                this.writer.WriteHandleReference(ReferenceType.SoftOwnership, a);
            }
            this.WriteObjectRecord(this.model.ViewTable);
        }
        /// <summary>
        /// View record, type code 61. Unlike the other records here, its owner, reactor, extension
        /// dictionary and null handles come before the view geometry.
        /// </summary>
        void WriteView(DxfView a)
        {
            this.WriteObject(61, a, false);
            if (this.version < DxfVersion.Dxf21) {
                this.writer.WriteString(this.EncodeString(a.Name));
            }
            this.WriteTableRecordHeader(a);
            this.writer.WriteHardPointerReference(this.model.ViewTable);
            this.WritePersistentReactors(a);
            this.WriteExtensionDictionary(a.ExtensionDictionary);
            this.writer.WriteSoftPointerReference(null);
            // Height is written before width.
            this.writer.WriteBitDouble(a.Size.Y);
            this.writer.WriteBitDouble(a.Size.X);
            this.writer.WriteRawPoint2D(a.Center);
            this.writer.WriteBitPoint3D(a.Target);
            this.writer.WriteBitVector3D(a.Direction);
            this.writer.WriteBitDouble(a.TwistAngle);
            this.writer.WriteBitDouble(a.LensLength);
            this.writer.WriteBitDouble(a.FrontClippingPlane);
            this.writer.WriteBitDouble(a.BackClippingPlane);
            this.writer.WriteBit(a.PerspectiveMode);
            this.writer.WriteBit(a.FrontClippingActive);
            this.writer.WriteBit(a.BackClippingActive);
            this.writer.WriteBit(a.ClipFrontNotAtEye);
            if (this.version >= DxfVersion.Dxf15) {
                this.writer.WriteByte((byte)a.RenderMode);
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteHardPointerReference(null);
                this.writer.WriteSoftPointerReference(a.VisualStyle);
                this.writer.WriteBit(a.UseDefaultLighting);
                this.writer.WriteByte((byte)(short)a.DefaultLightingType);
                this.writer.WriteBitDouble(a.Brightness);
                this.writer.WriteBitDouble(a.Contrast);
                this.writer.WriteColor(a.AmbientColor);
                this.writer.WriteHardOwnershipReference(a.Sun);
            }
            this.writer.WriteBit(a.Paperspace);
            if (this.version >= DxfVersion.Dxf15) {
                // A presence bit precedes the UCS fields, and the UCS data and handles are written
                // only when the view has a UCS.
                this.writer.WriteBit(a.Ucs != null);
                if (a.Ucs != null) {
                    this.writer.WriteBitPoint3D(a.Ucs.Origin);
                    this.writer.WriteBitVector3D(a.Ucs.XAxis);
                    this.writer.WriteBitVector3D(a.Ucs.YAxis);
                    this.writer.WriteBitDouble(a.Ucs.Elevation);
                    this.writer.WriteBitShort((short)(ushort)a.UcsOrthographicType);
                }
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteBit(false);
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteString(a.Name);
            }
            // The slot holding the UCS depends on the orthographic type: with None the first
            // pointer is null and the UCS goes second; otherwise the UCS goes first and the second
            // is null.
            if (this.version >= DxfVersion.Dxf15 && a.Ucs != null) {
                if (a.UcsOrthographicType == OrthographicType.None) {
                    this.writer.WriteSoftPointerReference(null);
                    this.writer.WriteSoftPointerReference(a.Ucs);
                } else {
                    this.writer.WriteSoftPointerReference(a.Ucs);
                    this.writer.WriteSoftPointerReference(null);
                }
            }
            if (this.version >= DxfVersion.Dxf21) {
                this.writer.WriteHardPointerReference(null);
            }
            this.WriteObjectRecord(a);
        }
        /// <summary>
        /// UCS control, type code 62, with the same layout as the layer control.
        /// </summary>
        void WriteUcsControl()
        {
            this.WriteObject(62, this.model.UcsTable, false);
            this.writer.WriteBitLong(this.model.UcsCollection.Count);
            this.writer.WriteHardPointerReference(null);
            this.WriteExtensionDictionary(this.model.UcsTable.ExtensionDictionary);
            foreach (DxfUcs a in this.model.UcsCollection) {
                this.writer.WriteHandleReference(ReferenceType.SoftOwnership, a);
            }
            this.WriteObjectRecord(this.model.UcsTable);
        }
    }
}
