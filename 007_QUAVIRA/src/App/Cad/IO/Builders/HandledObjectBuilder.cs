/*
 * Builders that keep the handles and names read from a drawing file, one model object each, and
 * later turn them into object references. The reader fills a builder's handle fields while
 * parsing. Once every object exists, ResolveReferences looks the handles up through the reader's
 * FindObjectByHandle and GetHandledObject and writes the results onto the wrapped object. Each
 * overriding builder calls the base method first, so owner, extension dictionary, child and
 * reactor links are set before its own links. Most lookups treat a zero handle as absent, and
 * unresolved handles are either skipped or reported as DxfMessage entries in the reader's
 * Messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.InventorDrawing;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
    /// <summary>
    /// Wraps one model object together with the handles read for it. The reader fills OwnerHandle,
    /// ExtensionDictionaryHandle, reactor handles and Children while parsing, and ResolveReferences
    /// turns them into references once every handle can be looked up.
    /// </summary>
    internal class HandledObjectBuilder : BuilderBase
    {
        /// <summary>
        /// The model object being built. The setter lets it be swapped, which changes which object
        /// every later ResolveReferences call writes to.
        /// </summary>
        private DxfHandledObject dxfHandledObject;
        private bool isFlagged;
        private ulong ownerObjectHandle;
        private ulong extensionDictionaryHandle;
        /// <summary>
        /// Created on first access to Children, so it stays null for builders that never get
        /// children. ResolveReferences passes it to ResolveAll as it stands.
        /// </summary>
        private LinkedList<BuilderBase> children;
        private short kind;
        /// <summary>
        /// Null until the first AddReactorHandle call; ResolveReferences checks for null before
        /// walking it.
        /// </summary>
        private List<ulong> reactorHandles;
        private Dictionary<string, DxfExtendedData> extendedData;
        /// <summary>
        /// This builder's node in a LinkedObjectCollection; non-null while the builder sits in such
        /// a list.
        /// </summary>
        private LinkedListNode<HandledObjectBuilder> listNode;

        public HandledObjectBuilder(DxfHandledObject dxfHandledObject)
        {
            this.dxfHandledObject = dxfHandledObject;
        }

        /// <summary>
        /// Constructed handled object.
        /// </summary>
        public DxfHandledObject HandledObject
        {
            get
            {
                return dxfHandledObject;
            }
            set
            {
                dxfHandledObject = value;
            }
        }

        public bool IsFlagged
        {
            get
            {
                return isFlagged;
            }
            set
            {
                isFlagged = value;
            }
        }

        /// <summary>
        /// Handle to the owner object.
        /// </summary>
        public ulong OwnerHandle
        {
            get
            {
                return ownerObjectHandle;
            }
            set
            {
                ownerObjectHandle = value;
            }
        }

        /// <summary>
        /// Exposes the lazily created list as an ICollection, so the reader can add child builders
        /// whose references are resolved together with this object's.
        /// </summary>
        public ICollection<BuilderBase> Children
        {
            get
            {
                if (children == null)
                    children = new LinkedList<BuilderBase>();
                return children;
            }
        }

        /// <summary>
        /// Handle to the extension dictionary. 0 if there is no extension dictionary.
        /// </summary>
        public ulong ExtensionDictionaryHandle
        {
            get
            {
                return extensionDictionaryHandle;
            }
            set
            {
                extensionDictionaryHandle = value;
            }
        }

        public short Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        /// <summary>
        /// Read handle reactors. Meant for the reader to append handle reactors
        /// to. Reactors will be added to the handled objects after reading is done.
        /// </summary>
        public void AddReactorHandle(ulong handle)
        {
            // Duplicates are not filtered, so a handle added twice is looked up and passed to
            // AddPersistentReactor twice.
            if (reactorHandles == null)
                reactorHandles = new List<ulong>();
            reactorHandles.Add(handle);
        }

        public Dictionary<string, DxfExtendedData> ExtendedData
        {
            get
            {
                // Created on first access, so reading this property never returns null.
                if (extendedData == null)
                    extendedData = new Dictionary<string, DxfExtendedData>();
                return extendedData;
            }
        }

        public LinkedListNode<HandledObjectBuilder> ListNode
        {
            get
            {
                return listNode;
            }
            set
            {
                // Assigning a node while one is already set throws, so a builder must have its
                // node cleared to null before it can be placed in another list. Null may always be
                // assigned.
                if (value != null && listNode != null)
                    throw new ArgumentException("Only one parent allowed.");
                listNode = value;
            }
        }

        /// <summary>
        /// Resolve references.
        /// </summary>
        /// <param name="builder">The reader containing the references.</param>
        public virtual void ResolveReferences(DxfReaderBase builder)
        {
            // The owner is only looked up when a handle was read and the object has no owner yet,
            // so an owner set earlier during reading is kept rather than overwritten.
            if (ownerObjectHandle != 0 && dxfHandledObject.OwnerObjectSoftReference == null)
            {
                DxfHandledObject ownerObject = builder.FindObjectByHandle(ownerObjectHandle);
                if (ownerObject != null)
                    dxfHandledObject.SetOwnerObjectSoftReference(ownerObject);
            }
            if (extensionDictionaryHandle != 0)
            {
                // The typed lookup asks for a DxfDictionary; if it yields null, the existing
                // ExtensionDictionary is left as it is.
                DxfDictionary extensionDictionary = builder.GetHandledObject<DxfDictionary>(extensionDictionaryHandle);
                if (extensionDictionary != null)
                    dxfHandledObject.ExtensionDictionary = extensionDictionary;
            }
            // Children are resolved after the owner and dictionary but before reactors, and before
            // any subclass step, since overriding builders call this method first.
            builder.ResolveAll(children);
            if (reactorHandles != null)
            {
                // Reactors are added in the order their handles were read; handles that find no
                // object are dropped without a message.
                foreach (ulong reactorHandle in reactorHandles)
                {
                    DxfHandledObject reactor = builder.FindObjectByHandle(reactorHandle);
                    if (reactor != null)
                        dxfHandledObject.AddPersistentReactor(reactor);
                }
            }
        }
    }

    /// <summary>
    /// Collection of <see cref="HandledObjectBuilder"/> instances that keeps each
    /// item's <see cref="HandledObjectBuilder.ListNode"/> up to date.
    /// </summary>
    internal class LinkedObjectCollection :
        ICollection<HandledObjectBuilder>
    {
        /// <summary>
        /// Holds the builders in insertion order. The node returned by AddLast is stored on each
        /// builder so the builder knows its place in the list.
        /// </summary>
        private LinkedList<HandledObjectBuilder> list =
            new LinkedList<HandledObjectBuilder>();

        #region Implementation of ICollection<HandledObjectBuilder>

        public void Add(HandledObjectBuilder item)
        {
            // The ListNode setter throws ArgumentException if the item already holds a node, so an
            // item can be in only one collection at a time.
            item.ListNode = list.AddLast(item);
        }

        public void Clear()
        {
            // Nodes are detached from every builder before the list is emptied, so each builder
            // can be added to a collection again afterwards.
            foreach (HandledObjectBuilder builder in list)
                builder.ListNode = null;
            list.Clear();
        }

        public bool Contains(HandledObjectBuilder item)
        {
            // Contains and Remove search the list by value in linear time rather than using the
            // node stored on the builder.
            return list.Contains(item);
        }

        public void CopyTo(HandledObjectBuilder[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(HandledObjectBuilder item)
        {
            // Only a builder that was actually in this list has its node cleared. Removing one
            // that is absent returns false and leaves its ListNode untouched.
            bool removed = list.Remove(item);
            if (removed)
                item.ListNode = null;
            return removed;
        }

        #endregion

        #region Implementation of IEnumerable<HandledObjectBuilder>

        public IEnumerator<HandledObjectBuilder> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Object builder for DxfHatch.
    /// </summary>
    internal class HatchBuilder : EntityBuilder
    {
        /// <summary>
        /// One builder per boundary path, filled by the reader in path order and resolved after the
        /// hatch's own references.
        /// </summary>
        private List<BoundaryPathBuilder> pathBuilders = new List<BoundaryPathBuilder>();
        public HatchBuilder(DxfHatch dxfHatch)
            : base(dxfHatch)
        {
        }
        public List<BoundaryPathBuilder> Paths
        {
            get
            {
                return pathBuilders;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            // The paths must be resolved before the associativity check below, because that check
            // reads the BoundaryObjects lists these calls fill.
            foreach (BoundaryPathBuilder pathBuilder in pathBuilders)
                pathBuilder.ResolveReferences(builder);
            DxfHatch dxfHatch = (DxfHatch)HandledObject;
            if (dxfHatch.Associative)
            {
                // There's not much point in associativity if we really have no
                // associated boundary objects.
                bool hasBoundaryObjects = false;
                // Example: a hatch flagged associative with two paths whose boundary object lists
                // both have Count 0 ends with Associative false. A single path holding one object
                // keeps it true.
                foreach (DxfHatch.BoundaryPath path in dxfHatch.BoundaryPaths)
                {
                    if (path.BoundaryObjects.Count > 0)
                    {
                        hasBoundaryObjects = true;
                        break;
                    }
                }
                if (!hasBoundaryObjects)
                    dxfHatch.Associative = false;
            }
        }
    }

    /// <summary>
    /// Object builder for DxfHatch.BoundaryPath.
    /// </summary>
    internal class BoundaryPathBuilder : BuilderBase
    {
        /// <summary>
        /// Collects the boundary object handles of one hatch path; the path object passed here
        /// receives the resolved entities in ResolveReferences.
        /// </summary>
        public BoundaryPathBuilder(DxfHatch.BoundaryPath boundaryPath)
        {
            this.boundaryPath = boundaryPath;
        }
        private DxfHatch.BoundaryPath boundaryPath;
        /// <summary>
        /// Count of boundary objects that need to be read.
        /// </summary>
        private int objectCount;
        public int DeclaredCount
        {
            get
            {
                return objectCount;
            }
            set
            {
                objectCount = value;
            }
        }
        /// <summary>
        /// Remaining handles for boundary objects that need to be read.
        /// </summary>
        public int RemainingCount
        {
            get
            {
                // Subtracts the handles read so far from the declared count, and a null handle
                // list counts as 0. Example: declared 3 with one handle added gives 2. More
                // handles than declared makes the result negative.
                return objectCount - (objectHandles == null ? 0 : objectHandles.Count);
            }
        }
        private List<ulong> objectHandles;
        /// <summary>
        /// Read boundary object handle.
        /// </summary>
        public void AddBoundaryHandle(ulong handle)
        {
            if (objectHandles == null)
                objectHandles = new List<ulong>();
            // Handles are kept in read order and are not filtered for duplicates, so
            // BoundaryObjects can receive the same entity twice.
            objectHandles.Add(handle);
        }
        /// <inheritdoc/>
        public void ResolveReferences(DxfReaderBase builder)
        {
            if (objectHandles != null)
            {
                foreach (ulong objectHandle in objectHandles)
                {
                    // A lookup that yields null adds nothing and produces no message.
                    DxfEntity dxfEntity = builder.GetHandledObject<DxfEntity>(objectHandle);
                    // When unknown entities are ignored, entities that were built as
                    // DxfUnknownEntity are left out. With any other mode they are kept.
                    if (dxfEntity != null &&
                            (builder.ReadConfig.ReadUnknownEntityHandling !=
                                ReadUnknownEntityHandling.Ignore || !(dxfEntity is DxfUnknownEntity)))
                        boundaryPath.BoundaryObjects.Add(dxfEntity);
                }
            }
        }
    }

    /// <summary>
    /// Object builder for DxfIDBlockReference.
    /// </summary>
    internal class IdBlockReferenceBuilder : InsertBuilder
    {
        /// <summary>
        /// Filled through ViewportHandle2 and looked up only in ResolveReferences.
        /// </summary>
        private ulong viewportHandle;
        public IdBlockReferenceBuilder(DxfIDBlockReference blockReference)
            : base(blockReference)
        {
        }
        public ulong ViewportHandle2
        {
            get
            {
                return viewportHandle;
            }
            set
            {
                viewportHandle = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            // The soft cast means the viewport step does nothing when the wrapped object is not a
            // DxfIDBlockReference. Otherwise Viewport is assigned whatever FindObjectByHandle
            // returns, with no zero check on the handle.
            DxfIDBlockReference blockReference = HandledObject as DxfIDBlockReference;
            if (blockReference != null)
                blockReference.Viewport = builder.FindObjectByHandle(viewportHandle);
        }
    }

    /// <summary>
    /// Object builder for DxfIdBuffer.
    /// </summary>
    internal class IdBufferBuilder : ObjectBuilder
    {
        /// <summary>
        /// Filled by the reader through Handles; zero entries are allowed and are skipped during
        /// resolution.
        /// </summary>
        private List<ulong> handles = new List<ulong>();
        public IdBufferBuilder(DxfIdBuffer idBuffer)
            : base(idBuffer)
        {
        }
        public List<ulong> Handles
        {
            get
            {
                return handles;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfIdBuffer idBuffer = (DxfIdBuffer)HandledObject;
            // Resolved objects are appended in handle order. Zero handles and handles that find
            // nothing leave no gap, so the buffer can end up shorter than the handle list.
            foreach (ulong handle in handles)
            {
                if (handle != 0)
                {
                    DxfHandledObject handledObject = builder.FindObjectByHandle(handle);
                    if (handledObject != null)
                        idBuffer.HandledObjects.Add(handledObject);
                }
            }
        }
    }

    /// <summary>
    /// Object builder for DxfRasterImage.
    /// </summary>
    internal class RasterImageBuilder : EntityBuilder
    {
        /// <summary>
        /// Zero means no image definition handle was read, and SetImageDef is then not called.
        /// </summary>
        private ulong imageDefHandle;
        public RasterImageBuilder(DxfRasterImage image)
            : base(image)
        {
        }
        public ulong ImageDefHandle
        {
            get
            {
                return imageDefHandle;
            }
            set
            {
                imageDefHandle = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfRasterImage image = (DxfRasterImage)HandledObject;
            if (imageDefHandle != 0)
            {
                DxfImageDef imageDef = builder.GetHandledObject<DxfImageDef>(imageDefHandle);
                // If the typed lookup yields null, the image keeps whatever definition it already
                // had.
                if (imageDef != null)
                    image.SetImageDef(imageDef, false);
            }
        }
    }

    /// <summary>
    /// Object builder for DxfInsertBase.
    /// </summary>
    internal class InsertBuilder : EntityBuilder
    {
        /// <summary>
        /// Used only when no block handle was read; a non-zero BlockHandle takes precedence over
        /// the name.
        /// </summary>
        private string blockName;
        private ulong blockHandle;
        private bool isMarked;
        /// <summary>
        /// The first and last attribute handles bound a chain walked through the reader's reference
        /// builders. When the first is zero, the AttributeHandles list is used instead.
        /// </summary>
        private ulong firstAttribHandle;
        private ulong lastAttribHandle;
        /// <summary>
        /// Null until AttributeHandles is first read, which lets ResolveReferences tell whether any
        /// handles were listed.
        /// </summary>
        private List<ulong> attribHandles;
        private ulong seqendHandle;
        public InsertBuilder(DxfInsertBase insert)
            : base(insert)
        {
        }
        public string BlockName
        {
            get
            {
                return blockName;
            }
            set
            {
                blockName = value;
            }
        }
        public ulong BlockHandle
        {
            get
            {
                return blockHandle;
            }
            set
            {
                blockHandle = value;
            }
        }
        public bool IsMarked
        {
            get
            {
                return isMarked;
            }
            set
            {
                isMarked = value;
            }
        }
        public ulong FirstAttributeHandle
        {
            get
            {
                return firstAttribHandle;
            }
            set
            {
                firstAttribHandle = value;
            }
        }
        public ulong LastAttributeHandle
        {
            get
            {
                return lastAttribHandle;
            }
            set
            {
                lastAttribHandle = value;
            }
        }
        public List<ulong> AttributeHandles
        {
            get
            {
                if (attribHandles == null)
                    attribHandles = new List<ulong>();
                return attribHandles;
            }
        }
        public ulong SequenceEndHandle
        {
            get
            {
                return seqendHandle;
            }
            set
            {
                seqendHandle = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfInsertBase insert = (DxfInsertBase)HandledObject;
            // With a handle, a lookup that finds no DxfBlock leaves Block as it was and adds an
            // UnresolvedReference warning carrying the handle. With only a name, Block is set to
            // the model's match, and a missing match leaves it null and adds a warning carrying
            // the name.
            if (blockHandle != 0)
            {
                DxfBlock block = builder.FindObjectByHandle(blockHandle) as DxfBlock;
                if (block != null)
                    insert.Block = block;
                else
                {
                    DxfMessage message = new DxfMessage(
                        DxfStatus.UnresolvedReference, Severity.Warning);
                    message.Parameters.Add("type", "block");
                    message.Parameters.Add("handle", blockHandle);
                    message.Parameters.Add("object", insert);
                    message.Parameters.Add("objectHandle", insert.Handle);
                    builder.Messages.Add(message);
                }
            }
            else if (!string.IsNullOrEmpty(blockName))
            {
                insert.Block = builder.Model.GetBlockWithName(blockName);
                if (insert.Block == null)
                {
                    DxfMessage message = new DxfMessage(
                        DxfStatus.UnresolvedReference, Severity.Warning);
                    message.Parameters.Add("type", "block");
                    message.Parameters.Add("blockName", blockName);
                    message.Parameters.Add("object", insert);
                    message.Parameters.Add("objectHandle", insert.Handle);
                    builder.Messages.Add(message);
                }
            }
            if (firstAttribHandle != 0)
            {
                // Starting from the builder of the first attribute, each next builder comes from
                // the reader until the one whose handle equals lastAttribHandle has been added, so
                // both ends are included. Example: first 10, an attribute 11, last 12 gives three
                // attributes. If the last handle never matches, the walk runs until
                // FindNextReferenceBuilder returns null.
                for (EntityBuilder attribBuilder = builder.FindReferenceBuilder(firstAttribHandle);
                    attribBuilder != null; attribBuilder = builder.FindNextReferenceBuilder(attribBuilder))
                {
                    insert.Attributes.Add((DxfAttribute)attribBuilder.Entity);
                    if (attribBuilder.HandledObject.Handle == lastAttribHandle)
                        break;
                }
            }
            else if (attribHandles != null)
            {
                // Used only when no first attribute handle was read; handles that resolve to null
                // are skipped.
                foreach (ulong attribHandle in attribHandles)
                {
                    DxfAttribute attrib = builder.GetHandledObject<DxfAttribute>(attribHandle);
                    if (attrib != null)
                        insert.Attributes.Add(attrib);
                }
            }
            if (seqendHandle != 0)
            {
                // SeqEnd is only replaced when the typed lookup finds a DxfSequenceEnd.
                DxfSequenceEnd seqend = builder.GetHandledObject<DxfSequenceEnd>(seqendHandle);
                if (seqend != null)
                    insert.SeqEnd = seqend;
            }
        }
    }

    /// <summary>
    /// Object builder for DxfLayer.
    /// </summary>
    internal class LayerBuilder : HandledObjectBuilder
    {
        public LayerBuilder(DxfLayer dxfLayer)
            : base(dxfLayer)
        {
        }
        /// <summary>
        /// Backs LineTypeHandle; zero leaves the layer's line type as read.
        /// </summary>
        private ulong styleHandle;
        public ulong LineTypeHandle
        {
            get
            {
                return styleHandle;
            }
            set
            {
                styleHandle = value;
            }
        }
        /// <summary>
        /// Raw color text held until resolution and combined with the layer's existing color data
        /// then.
        /// </summary>
        private string colorValue;
        public string ColorData
        {
            get
            {
                return colorValue;
            }
            set
            {
                colorValue = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfLayer dxfLayer = (DxfLayer)HandledObject;
            if (styleHandle != 0)
            {
                DxfLineType lineType = builder.GetHandledObject<DxfLineType>(styleHandle);
                if (lineType != null)
                    dxfLayer.LineType = lineType;
            }
            if (!string.IsNullOrEmpty(colorValue))
            {
                // Only text with exactly one '$' gives two parts. For example, "A$B" yields base
                // "A" and display "B", while text with no '$' or with two of them is ignored and
                // the color stays as read. The current color data is kept and passed to
                // Color.CreateFromData with both parts.
                string[] parts = colorValue.Split('$');
                if (parts != null && parts.Length == 2)
                {
                    string baseColorValue = parts[0];
                    string displayValue = parts[1];
                    dxfLayer.Color = Color.CreateFromData(dxfLayer.Color.Data, baseColorValue,
                        displayValue);
                }
            }
        }
    }

    /// <summary>
    /// Object builder for DxfLayout.
    /// </summary>
    internal class LayoutBuilder : ObjectBuilder
    {
        private ulong blockHandle;
        private ulong activeViewPortHandle;
        private ulong ucsHandle;
        private ulong paperUcsHandle;
        /// <summary>
        /// Null until ViewportHandleList is read. ViewportHandles returns it as is and so may
        /// return null, while HasViewports treats null and empty alike.
        /// </summary>
        private List<ulong> viewportHandles;
        public LayoutBuilder(DxfLayout dxfLayout)
            : base(dxfLayout)
        {
        }
        public ulong BlockHandle
        {
            get
            {
                return blockHandle;
            }
            set
            {
                blockHandle = value;
            }
        }
        public ulong LastActiveViewportHandle
        {
            get
            {
                return activeViewPortHandle;
            }
            set
            {
                activeViewPortHandle = value;
            }
        }
        public ulong UcsHandle
        {
            get
            {
                return ucsHandle;
            }
            set
            {
                ucsHandle = value;
            }
        }
        public ulong OrthoUcsHandle
        {
            get
            {
                return paperUcsHandle;
            }
            set
            {
                paperUcsHandle = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfLayout dxfLayout = (DxfLayout)HandledObject;
            // The owner block is only looked up when none is set yet. If the lookup finds no
            // block, handle 31 makes a new paper space block in the model, handle 27 is passed
            // over, and any other handle only writes a debug line.
            if (blockHandle != 0 && dxfLayout.OwnerBlock == null)
            {
                DxfBlock block = builder.GetHandledObject<DxfBlock>(blockHandle);
                if (block != null)
                    dxfLayout.OwnerBlock = block;
                else if (blockHandle == 31ul)
                {
                    Debug.WriteLine("Creating paper space block...");
                    dxfLayout.OwnerBlock = DxfBlock.CreateNewPaperSpaceBlock(
                        builder.Model, true, true);
                    Debug.WriteLine("Created paper space block.");
                }
                else if (blockHandle != 27ul)
                    Debug.WriteLine(
                        String.Format("Reference to block of handle {0} not resolved.",
                        blockHandle));
            }
            if (activeViewPortHandle != 0)
            {
                // The result is soft-cast, so an object found under the handle that is not a
                // DxfViewport sets LastActiveViewport to null.
                DxfHandledObject active = builder.FindObjectByHandle(activeViewPortHandle);
                if (active != null)
                    dxfLayout.LastActiveViewport = active as DxfViewport;
            }
            if (ucsHandle != 0)
            {
                DxfUcs ucs = builder.GetHandledObject<DxfUcs>(ucsHandle);
                if (ucs != null)
                    dxfLayout.Ucs = ucs;
            }
            if (paperUcsHandle != 0)
            {
                DxfUcs paperUcs = builder.GetHandledObject<DxfUcs>(paperUcsHandle);
                if (paperUcs != null)
                    dxfLayout.Ucs = paperUcs;
            }
            if (viewportHandles != null)
            {
                // Viewports are appended in read order; handles that resolve to null are skipped.
                foreach (ulong viewportHandle in viewportHandles)
                {
                    DxfViewport viewport = builder.GetHandledObject<DxfViewport>(viewportHandle);
                    if (viewport != null)
                    {
                        dxfLayout.Viewports.Add(viewport);
                    }
                }
            }
        }
        public List<ulong> ViewportHandles
        {
            get
            {
                return viewportHandles;
            }
        }
        public List<ulong> ViewportHandleList
        {
            get
            {
                if (viewportHandles == null)
                    viewportHandles = new List<ulong>();
                return viewportHandles;
            }
        }
        public bool HasViewports
        {
            get
            {
                // Lets callers ask whether any viewport handles were read without creating the
                // list.
                return viewportHandles != null && viewportHandles.Count > 0;
            }
        }
    }

    /// <summary>
    /// Object builder for DxfLeader.
    /// </summary>
    internal class LeaderBuilder : EntityBuilder
    {
        private ulong annotationHandle;
        private ulong dimStyleHandle;
        /// <summary>
        /// Null when no arrow size was read; a read value is divided by the override scale factor
        /// before being stored.
        /// </summary>
        private double? arrowSize;
        private bool isFlagged2;
        public LeaderBuilder(DxfLeader leader)
            : base(leader)
        {
        }
        public ulong AnnotationHandle
        {
            get
            {
                return annotationHandle;
            }
            set
            {
                annotationHandle = value;
            }
        }
        public ulong DimensionStyleHandle
        {
            get
            {
                return dimStyleHandle;
            }
            set
            {
                dimStyleHandle = value;
            }
        }
        public double? ArrowSize
        {
            get
            {
                return arrowSize;
            }
            set
            {
                arrowSize = value;
            }
        }
        public bool IsFlagged2
        {
            get
            {
                return isFlagged2;
            }
            set
            {
                isFlagged2 = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfLeader leader = (DxfLeader)Entity;
            // Order matters: the dimension style is set first, then the extended data under the
            // model's DstyleAppId is applied to the overrides, then the arrow size. The arrow size
            // read for the leader is therefore written after anything the extended data sets.
            if (dimStyleHandle != 0)
            {
                DxfDimensionStyle dimStyle = builder.GetHandledObject<DxfDimensionStyle>(dimStyleHandle);
                if (dimStyle != null)
                    leader.DimensionStyle = dimStyle;
            }
            DxfExtendedData xData;
            if (leader.DimensionStyleOverrides != null &&
                    leader.ExtendedDataCollection.TryGetValue(builder.Model.DstyleAppId, out xData))
                DimensionStyleBuilder.ApplyExtendedData(
                    leader.DimensionStyleOverrides, xData, builder);
            if (arrowSize.HasValue)
                leader.DimensionStyleOverrides.ArrowSize = arrowSize.Value / leader.DimensionStyleOverrides.ScaleFactor;
            if (annotationHandle != 0)
                leader.AssociatedAnnotation = builder.GetHandledObject<DxfEntity>(annotationHandle);
        }
    }

    /// <summary>
    /// Object builder for DxfLineType.
    /// </summary>
    internal class LineTypeBuilder : HandledObjectBuilder
    {
        /// <summary>
        /// Element builders in read order, created on the first AddElement call.
        /// </summary>
        private LinkedList<BuilderBase> elementBuilders;
        public LineTypeBuilder(DxfLineType dxfLineType)
            : base(dxfLineType)
        {
        }
        public void AddElement(BuilderBase elementBuilder)
        {
            if (elementBuilders == null)
                elementBuilders = new LinkedList<BuilderBase>();
            elementBuilders.AddLast(elementBuilder);
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            // Elements are resolved after the line type's own owner, dictionary, child and reactor
            // links.
            builder.ResolveAll(elementBuilders);
        }
    }

    /// <summary>
    /// Object builder for DxfLineType.Element.
    /// </summary>
    internal class LineTypeElementBuilder : BuilderBase
    {
        /// <summary>
        /// The owning line type is kept so that a wrong-type message can name its handle.
        /// </summary>
        public LineTypeElementBuilder(DxfLineType elementLineType, DxfLineType.Element element)
        {
            this.elementLineType = elementLineType;
            this.element = element;
        }
        private DxfLineType elementLineType;
        private DxfLineType.Element element;
        public DxfLineType.Element Element
        {
            get
            {
                return element;
            }
            set
            {
                element = value;
            }
        }
        private ulong textStyleHandle;
        public ulong TextStyleHandle
        {
            get
            {
                return textStyleHandle;
            }
            set
            {
                textStyleHandle = value;
            }
        }
        public void ResolveReferences(DxfReaderBase builder)
        {
            // A handle that finds an object of another type produces a WrongType error naming the
            // actual and expected types and the owning line type's handle. A handle that finds
            // nothing is passed over without a message.
            if (textStyleHandle != 0)
            {
                DxfHandledObject textStyleObject = builder.FindObjectByHandle(textStyleHandle);
                if (textStyleObject != null)
                {
                    DxfTextStyle textStyle = textStyleObject as DxfTextStyle;
                    if (textStyle != null)
                        element.TextStyle = textStyle;
                    else
                    {
                        DxfMessage message = new DxfMessage(
                            DxfStatus.WrongType, Severity.Error);
                        message.Parameters.Add("handle", textStyleHandle);
                        message.Parameters.Add("actualType", textStyleObject.GetType());
                        message.Parameters.Add("expectedType", typeof(DxfTextStyle));
                        message.Parameters.Add("parentObjectHandle", elementLineType.Handle);
                        builder.Messages.Add(message);
                    }
                }
            }
            // Runs for every element, with or without a text style, and only after any text style
            // has been assigned.
            element.UpdateLength(builder.Model);
        }
    }

    /// <summary>
    /// Object builder for DxfLinkedTableData.
    /// </summary>
    internal class LinkedTableDataBuilder : ObjectBuilder
    {
        /// <summary>
        /// Rows, columns and cells are collected here during reading. ResolveReferences resolves
        /// only ChildResolvers, so a builder that needs its references resolved has to be added to
        /// that list.
        /// </summary>
        private List<RowBuilder> records =
            new List<RowBuilder>();
        private List<ColumnBuilder> entries =
            new List<ColumnBuilder>();
        private List<TableCellBuilder> references =
            new List<TableCellBuilder>();
        private List<BuilderBase> childResolvers =
            new List<BuilderBase>();
        public LinkedTableDataBuilder(DxfLinkedTableData linkedTableData)
            : base(linkedTableData)
        {
        }
        public List<RowBuilder> Records
        {
            get
            {
                return records;
            }
        }
        public List<ColumnBuilder> Entries
        {
            get
            {
                return entries;
            }
        }
        public List<TableCellBuilder> References
        {
            get
            {
                return references;
            }
        }
        public List<BuilderBase> ChildResolvers
        {
            get
            {
                return childResolvers;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            builder.ResolveAll(childResolvers);
        }
    }

    /// <summary>
    /// Object builder for DxfMeshFace.
    /// </summary>
    internal class MeshFaceBuilder : EntityBuilder
    {
        /// <summary>
        /// The fields are numbered from zero and the properties from one: VertexIndex1 uses
        /// vertex0, up to VertexIndex4 using vertex3. This builder only stores the indices and adds
        /// no resolution step of its own.
        /// </summary>
        private short vertex0;
        private short vertex1;
        private short vertex2;
        private short vertex3;
        public MeshFaceBuilder(DxfMeshFace meshFace)
            : base(meshFace)
        {
        }
        public short VertexIndex1
        {
            get
            {
                return vertex0;
            }
            set
            {
                vertex0 = value;
            }
        }
        public short VertexIndex2
        {
            get
            {
                return vertex1;
            }
            set
            {
                vertex1 = value;
            }
        }
        public short VertexIndex3
        {
            get
            {
                return vertex2;
            }
            set
            {
                vertex2 = value;
            }
        }
        public short VertexIndex4
        {
            get
            {
                return vertex3;
            }
            set
            {
                vertex3 = value;
            }
        }
    }

    /// <summary>
    /// Object builder for DxfMLine.
    /// </summary>
    internal class MLineBuilder : EntityBuilder
    {
        private ulong styleHandle;
        public MLineBuilder(DxfMLine mLine)
            : base(mLine)
        {
        }
        public ulong StyleHandle
        {
            get
            {
                return styleHandle;
            }
            set
            {
                styleHandle = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfMLine mLine = (DxfMLine)Entity;
            // A zero handle, or a typed lookup that yields null, leaves the line's current style
            // in place.
            if (styleHandle != 0)
            {
                DxfMLineStyle mLineStyle = builder.GetHandledObject<DxfMLineStyle>(styleHandle);
                if (mLineStyle != null)
                    mLine.Style = mLineStyle;
            }
        }
    }

    /// <summary>
    /// Object builder for DxfMLineStyle.
    /// </summary>
    internal class MLineStyleBuilder : HandledObjectBuilder
    {
        public MLineStyleBuilder(DxfMLineStyle dxfMLineStyle)
            : base(dxfMLineStyle)
        {
        }
        /// <summary>
        /// Null until Elements is read, in which case ResolveReferences adds no elements. Builders
        /// apply in list order, so the style's elements follow read order.
        /// </summary>
        private List<MLineStyleElementBuilder> elementBuilders;
        public List<MLineStyleElementBuilder> Elements
        {
            get
            {
                if (elementBuilders == null)
                    elementBuilders = new List<MLineStyleElementBuilder>();
                return elementBuilders;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            DxfMLineStyle mLineStyle = (DxfMLineStyle)HandledObject;
            if (elementBuilders != null)
            {
                foreach (MLineStyleElementBuilder elementBuilder in elementBuilders)
                    elementBuilder.ApplyTo(builder, mLineStyle);
            }
        }
    }

    /// <summary>
    /// Object builder for DxfMLineStyle.Element.
    /// </summary>
    internal class MLineStyleElementBuilder
    {
        /// <summary>
        /// Holds one element's offset and color, with its line type given either as a handle or as
        /// an index. ApplyTo turns them into a DxfMLineStyle.Element.
        /// </summary>
        public MLineStyleElementBuilder(double offset, Color color)
        {
            this.offset = offset;
            this.color = color;
        }
        private double offset;
        private Color color;
        private int? lineTypeElementIndex;
        public int? LineTypeIndex
        {
            get
            {
                return lineTypeElementIndex;
            }
            set
            {
                lineTypeElementIndex = value;
            }
        }
        private ulong? lineTypeHandle;
        public ulong? LineTypeHandle
        {
            get
            {
                return lineTypeHandle;
            }
            set
            {
                lineTypeHandle = value;
            }
        }
        public void ApplyTo(DxfReaderBase builder, DxfMLineStyle mLineStyle)
        {
            DxfLineType lineType = null;
            // A handle wins over an index. With neither, the element gets the model's ByLayer line
            // type.
            if (lineTypeHandle.HasValue)
                lineType = builder.GetHandledObject<DxfLineType>(
                    lineTypeHandle.Value);
            else if (lineTypeElementIndex.HasValue)
            {
                // Index 32767 selects ByLayer and 32766 selects ByBlock. Any other index counts
                // from zero over the model's line types, with those two left out.
                if (lineTypeElementIndex.Value == 32767)
                    lineType = builder.Model.ByLayerLineType;
                else if (lineTypeElementIndex.Value == 32766)
                    lineType = builder.Model.ByBlockLineType;
                else
                {
                    // Example: with LineTypes ordered ByBlock, ByLayer, Continuous, Dashed, the
                    // counter stays -1 through the first two, becomes 0 at Continuous and 1 at
                    // Dashed, so index 1 picks Dashed. An index past the last counted line type
                    // leaves lineType null, and the element is added with it.
                    int lineTypeIndex = -1;
                    foreach (DxfLineType temp in builder.Model.LineTypes)
                    {
                        if (!Object.ReferenceEquals(temp,
                                builder.Model.ByLayerLineType) &&
                            !Object.ReferenceEquals(temp,
                                builder.Model.ByBlockLineType))
                            lineTypeIndex++;
                        if (lineTypeIndex == lineTypeElementIndex.Value)
                        {
                            lineType = temp;
                            break;
                        }
                    }
                }
            }
            else
                lineType = builder.Model.ByLayerLineType;
            // Each call appends one element, so the order of ApplyTo calls fixes the element order
            // in the style.
            mLineStyle.Elements.Add(
                new DxfMLineStyle.Element(offset, color, lineType));
        }
    }

    /// <summary>
    /// Object builder for DxfMText.
    /// </summary>
    internal class MTextBuilder : EntityBuilder
    {
        private ulong styleHandle;
        public MTextBuilder(DxfMText mText)
            : base(mText)
        {
        }
        public ulong StyleHandle
        {
            get
            {
                return styleHandle;
            }
            set
            {
                styleHandle = value;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
            if (styleHandle != 0)
            {
                // A handle that finds an object other than a DxfTextStyle produces a WrongType
                // error naming both types and the MText's handle, and the style is left as it was.
                DxfHandledObject textStyle = builder.FindObjectByHandle(styleHandle);
                if (textStyle != null)
                {
                    DxfTextStyle dxfTextStyle = textStyle as DxfTextStyle;
                    if (dxfTextStyle != null)
                        ((DxfMText)Entity).Style = dxfTextStyle;
                    else
                    {
                        DxfMessage message = new DxfMessage(
                            DxfStatus.WrongType, Severity.Error);
                        message.Parameters.Add("handle", styleHandle);
                        message.Parameters.Add("actualType", textStyle.GetType());
                        message.Parameters.Add("expectedType", typeof(DxfTextStyle));
                        message.Parameters.Add("parentObjectHandle", Entity.Handle);
                        builder.Messages.Add(message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The object builder for objects that derive from <see cref="DxfObject"/>.
    /// </summary>
    internal class ObjectBuilder : HandledObjectBuilder
    {
        public ObjectBuilder(DxfObject dxfObject)
            : base(dxfObject)
        {
        }
        /// <summary>
        /// The object constructed.
        /// </summary>
        public DxfObject AsObject
        {
            get
            {
                // The cast holds because the constructor takes a DxfObject. If HandledObject is
                // later replaced through its setter with an object that is not a DxfObject, the
                // cast throws InvalidCastException.
                return (DxfObject)HandledObject;
            }
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);
        }
    }
}
