/*
 * Turns parsed drawing records into a finished DxfModel. It collects one builder per object, keyed
 * by handle, and resolves all cross references in one ordered pass at the end. Format-specific
 * subclasses register builders through RegisterObject or AddEntityBuilder, fill the builder lists,
 * and store header values as handle/name pairs in the many properties. They also queue deferred
 * resolvers. FinalizeDocument must run once parsing has finished: it resolves geometry, deferred
 * references, tables, dictionaries, entities, viewports, layouts, header references, groups and
 * post-process actions in that order, calling the OnLayoutsLoaded and OnGroupsLoaded hooks between
 * stages.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.DataStorage;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Math;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DxfAnnotationScaleObjectContextData = QUAVIRA.Cad.Model.Objects.Annotations.DxfAnnotationScaleObjectContextData;
using DxfLayout = QUAVIRA.Cad.Model.Objects.DxfLayout;
using DxfMLineStyle = QUAVIRA.Cad.Model.Objects.DxfMLineStyle;
using DxfScale = QUAVIRA.Cad.Model.Objects.Annotations.DxfScale;

namespace QUAVIRA.Cad.IO
{
    /// <summary>
    /// Base class for readers of the different drawing file formats.
    /// </summary>
    internal abstract class DxfReaderBase
    {
        private readonly DxfModel model;
        private ReadConfig readConfig;
        private readonly DxfMessageCollection messages;
        private BuilderBase currentSectionObject;
        private NamedRecordBuilder<DxfAppId> appIdTableBuilder;
        private BlockHolderBase headerBuilder;
        private ViewportHeaderListBuilder viewportTableBuilder;
        /// <summary>
        /// Counter behind NextIdentifier; it starts at 0 and grows by one per call, and
        /// FinalizeDocument uses it to build replacement names for groups whose names clash.
        /// </summary>
        private int synteticHandleCount;
        /// <summary>
        /// Created once in the constructor over the same model, so every builder that reaches it
        /// through DimensionContext shares one collector.
        /// </summary>
        private readonly TableStyleCollector dimensionContext;
        /// <summary>
        /// Highest nonzero handle seen by RegisterObject; FinalizeDocument writes this value plus
        /// one into the header handle seed.
        /// </summary>
        private ulong handleCount;
        private ulong activeViewportHandle;
        private ulong reservedHandleOne;
        private ulong reservedHandleTwo;
        private ulong primaryLineTypeHandle;
        private ulong secondaryLineTypeHandle;
        private ulong tertiaryLineTypeHandle;
        /// <summary>
        /// The header references below come in name/handle pairs; ResolveHeaderReferences prefers a
        /// nonzero handle and falls back to looking up the name.
        /// </summary>
        private string arrowBlockName;
        private ulong arrowBlockHandle;
        private string firstArrowBlockName;
        private ulong firstArrowBlockHandle;
        private string secondArrowBlockName;
        private ulong secondArrowBlockHandle;
        private string dimensionLineLineTypeName;
        private ulong dimensionLineLineTypeHandle;
        private string firstExtensionLineLineTypeName;
        private ulong firstExtensionLineLineTypeHandle;
        private string secondExtensionLineLineTypeName;
        private ulong secondExtensionLineLineTypeHandle;
        private string leaderArrowBlockName;
        private ulong leaderArrowBlockHandle;
        private string textStyleName;
        private ulong textStyleHandle;
        private string currentLayerName;
        private ulong currentLayerHandle;
        private string currentTextStyleName;
        private ulong currentTextStyleHandle;
        private string currentEntityLineTypeName;
        private ulong currentEntityLineTypeHandle;
        private string currentDimstyleName;
        private ulong currentDimstyleHandle;
        private string currentMlStyleName;
        private ulong currentMlStyleHandle;
        private string ucsName;
        private ulong ucsHandle;
        private string paperSpaceUcsName;
        private ulong paperSpaceUcsHandle;
        private string ucsBaseName;
        private ulong ucsBaseHandle;
        private string paperSpaceUcsBaseName;
        private ulong paperSpaceUcsBaseHandle;
        private ulong discardedHandleOne;
        private ulong discardedHandleTwo;
        private ulong modelDrawingInterfereObjectStyleHandle;
        private ulong modelDrawingInterfereViewportStyleHandle;
        private LayoutOptions paperSpaceDrawingSettings;
        private DxfVersion dxfVersion;
        /// <summary>
        /// The version flags stay false until SetVersion is called; nothing else in this class
        /// writes them.
        /// </summary>
        private bool is12To14Version;
        private bool readFlag;
        private bool is15Version;
        private bool is15OrLaterVersion;
        private bool is18OrLaterVersion;
        private bool is21OrLaterVersion;
        /// <summary>
        /// Binary side data keyed by handle; ResolveGeometry consumes its ACIS bucket at the start
        /// of FinalizeDocument and then clears this field.
        /// </summary>
        private DocumentData acdsData;

        /// <summary>
        /// Lookup by handle. A later registration under the same handle replaces the earlier entry,
        /// and objects with handle 0 are never stored here.
        /// </summary>
        private readonly Dictionary<ulong, ObjectBuilder2> handledObjectBuilders = new Dictionary<ulong, ObjectBuilder2>();
        /// <summary>
        /// Lookup by object instance, which also covers objects registered with handle 0;
        /// UnregisterObject finds builders through this map.
        /// </summary>
        private readonly Dictionary<DxfHandledObject, ObjectBuilder2> handledObjectBuilderPerInstance = new Dictionary<DxfHandledObject, ObjectBuilder2>();
        /// <summary>
        /// Registration order, kept apart from the two maps, which do not preserve parse order.
        /// </summary>
        private readonly LinkedList<ObjectBuilder2> handledObjectBuildersInOrder = new LinkedList<ObjectBuilder2>();
        private readonly LinkedObjectCollection entityBuilders = new LinkedObjectCollection();
        private readonly List<PostProcessAction> postProcessActions = new List<PostProcessAction>();
        /// <summary>
        /// Reference resolvers queued during parsing; FinalizeDocument runs them right after
        /// geometry is restored and before any table builder.
        /// </summary>
        private List<BuilderBase> deferredActions = new List<BuilderBase>();
        private readonly List<BlockContentBuilder> tableBuilders = new List<BlockContentBuilder>();
        private readonly List<BlockBeginBuilder> styleBuilders = new List<BlockBeginBuilder>();
        private readonly List<DictionaryBuilder> dictionaryBuilders = new List<DictionaryBuilder>();
        private readonly List<DictionaryEntryBuilder> groupBuilders = new List<DictionaryEntryBuilder>();
        private readonly Dictionary<DxfCellStyleMap, CellStyleMapBuilder> cellStyleMapBuilders = new Dictionary<DxfCellStyleMap, CellStyleMapBuilder>();
        private readonly List<DxfLayout> layouts = new List<DxfLayout>();
        private readonly List<ViewportBuilder> blockRecordBuilders = new List<ViewportBuilder>();
        /// <summary>
        /// Not readonly because OrderViewportEntries replaces the whole list, so ViewportEntries
        /// returns a different list instance after finalizing a file of version Dxf15 or earlier.
        /// </summary>
        private List<ViewportHeaderBuilder> viewportEntityHeaderBuilders = new List<ViewportHeaderBuilder>();
        /// <summary>
        /// Defaults to empty, and ResolveHeaderReferences touches the paper-space UCS only when a
        /// nonempty name has been stored here.
        /// </summary>
        private string autoOrthographicReferenceUcsNameAtYAxis = string.Empty;
        private string autoUCSDefinitionOrthoViewTypeUCSConventionAtTop = string.Empty;

        /// <summary>
        /// Create a reader instance.
        /// </summary>
        /// <param name="model">
        /// The model to hold the output of the parser.
        /// </param>
        /// <param name="messages">
        /// Used to collect messages about errors etceteras during the parsing.
        /// </param>
        /// <param name="readConfig">
        /// The configuration of the parsing process.
        /// </param>
        protected DxfReaderBase(DxfModel model, DxfMessageCollection messages, ReadConfig readConfig)
        {
            this.model = model;
            this.messages = messages;
            this.readConfig = readConfig;
            // The collector is bound to the target model, not to the reader, so it sees the
            // objects as they are added.
            dimensionContext = new TableStyleCollector(model);
        }

        /// <summary>
        /// Each subclass reports the file format it parses.
        /// </summary>
        public abstract FileFormat SourceFormat
        {
            get;
        }

        /// <summary>
        /// Called from FinalizeDocument after every layout has been given an owner block and added
        /// to model.Layouts, and before the model activates layouts.
        /// </summary>
        protected abstract void OnLayoutsLoaded();

        /// <summary>
        /// Called after the group dictionary entries have been merged into model.Groups with
        /// duplicates renamed, and just before the post-process actions run.
        /// </summary>
        protected abstract void OnGroupsLoaded();

        /// <summary>
        /// The (possibly incomplete) model being populated.
        /// </summary>
        public DxfModel Model
        {
            get { return model; }
        }

        /// <summary>
        /// The configuration for this parsing.
        /// </summary>
        public ReadConfig ReadConfig
        {
            get
            {
                return readConfig;
            }
            set
            {
                readConfig = value;
            }
        }

        /// <summary>
        /// Messages generated during parsing and model filling.
        /// </summary>
        public DxfMessageCollection Messages
        {
            get { return messages; }
        }

        /// <summary>
        /// Reading this storage happens only inside ResolveGeometry, which sets it back to null, so
        /// data stored after FinalizeDocument has started is not consumed.
        /// </summary>
        public DocumentData Storage
        {
            get
            {
                return acdsData;
            }
            set
            {
                acdsData = value;
            }
        }

        /// <summary>
        /// The live handle map, not a copy, so callers that add or remove entries change what every
        /// lookup method here returns.
        /// </summary>
        public Dictionary<ulong, ObjectBuilder2> HandleMap
        {
            get
            {
                return handledObjectBuilders;
            }
        }

        /// <summary>
        /// Entries in the order they were registered, including objects whose handle is 0.
        /// </summary>
        public System.Collections.Generic.ICollection<ObjectBuilder2> ObjectEntries
        {
            get
            {
                return handledObjectBuildersInOrder;
            }
        }

        /// <summary>
        /// Whatever builder is left here when FinalizeDocument runs is resolved after the current
        /// dimension style is set and before model.InitializeBlocks.
        /// </summary>
        public BuilderBase CurrentRecord
        {
            get
            {
                return currentSectionObject;
            }
            set
            {
                currentSectionObject = value;
            }
        }

        /// <summary>
        /// Resolved in FinalizeDocument only after model.InitializeBlocks, so entity builders can
        /// rely on block initialization having run.
        /// </summary>
        public LinkedObjectCollection EntityBuilders
        {
            get
            {
                return entityBuilders;
            }
        }

        /// <summary>
        /// Run in list order near the end of FinalizeDocument, after groups are loaded and before
        /// the summary info and repair steps.
        /// </summary>
        public List<PostProcessAction> PostProcessActions
        {
            get
            {
                return postProcessActions;
            }
        }

        /// <summary>
        /// Resolved first through the overridable ResolveTableBuilders, then asked to remove
        /// excluded entities once all entity builders are resolved.
        /// </summary>
        public List<BlockContentBuilder> TableBuilders
        {
            get
            {
                return tableBuilders;
            }
        }

        /// <summary>
        /// Optional; FinalizeDocument resolves it only when a subclass has assigned it.
        /// </summary>
        public NamedRecordBuilder<DxfAppId> AppIdTable
        {
            get
            {
                return appIdTableBuilder;
            }

            set
            {
                appIdTableBuilder = value;
            }
        }

        /// <summary>
        /// Resolved only when set, after the style builders and before the primary, secondary and
        /// tertiary line types are applied.
        /// </summary>
        public BlockHolderBase HeaderBuilder
        {
            get
            {
                return headerBuilder;
            }

            set
            {
                headerBuilder = value;
            }
        }

        /// <summary>
        /// Resolved in FinalizeDocument directly after the table builders.
        /// </summary>
        public List<BlockBeginBuilder> StyleBuilders
        {
            get { return this.styleBuilders; }
        }

        /// <summary>
        /// Each dictionary builder is resolved before the group builders; CompleteLoad on the
        /// dictionaries follows only after both passes.
        /// </summary>
        public List<DictionaryBuilder> DictionaryBuilders
        {
            get { return this.dictionaryBuilders; }
        }

        public List<DictionaryEntryBuilder> GroupBuilders
        {
            get { return this.groupBuilders; }
        }

        public Dictionary<DxfCellStyleMap, CellStyleMapBuilder> CellStyleBuilders
        {
            get { return this.cellStyleMapBuilders; }
        }

        /// <summary>
        /// Used only when the model has no layout dictionary; otherwise the layouts are taken from
        /// that dictionary.
        /// </summary>
        public List<DxfLayout> Layouts
        {
            get { return this.layouts; }
        }

        /// <summary>
        /// Resolved after entity builders and the table exclusion step.
        /// </summary>
        public List<ViewportBuilder> BlockRecordBuilders
        {
            get { return this.blockRecordBuilders; }
        }

        /// <summary>
        /// Its Handles set decides which viewport entries OrderViewportEntries keeps, and ordering
        /// runs only when it lists more than one handle.
        /// </summary>
        public ViewportHeaderListBuilder ViewportTable
        {
            get
            {
                return viewportTableBuilder;
            }

            set
            {
                viewportTableBuilder = value;
            }
        }

        public List<ViewportHeaderBuilder> ViewportEntries
        {
            get { return viewportEntityHeaderBuilders; }
        }

        public TableStyleCollector DimensionContext
        {
            get { return dimensionContext; }
        }

        /// <summary>
        /// Start of the ViewHandle chain walked by OrderViewportEntries; 0 skips that walk.
        /// </summary>
        public ulong ActiveViewportHandle
        {
            get
            {
                return activeViewportHandle;
            }

            set
            {
                activeViewportHandle = value;
            }
        }

        public ulong ReservedHandleOne
        {
            get
            {
                return reservedHandleOne;
            }

            set
            {
                reservedHandleOne = value;
            }
        }

        public ulong ReservedHandleTwo
        {
            get
            {
                return reservedHandleTwo;
            }

            set
            {
                reservedHandleTwo = value;
            }
        }

        /// <summary>
        /// FinalizeDocument passes a nonzero value to model.SetPrimaryLineType; 0 leaves the
        /// model's setting untouched, and an unresolved handle passes null after a warning.
        /// </summary>
        public ulong PrimaryLineTypeHandle
        {
            get
            {
                return primaryLineTypeHandle;
            }

            set
            {
                primaryLineTypeHandle = value;
            }
        }

        public ulong SecondaryLineTypeHandle
        {
            get
            {
                return secondaryLineTypeHandle;
            }

            set
            {
                secondaryLineTypeHandle = value;
            }
        }

        public ulong TertiaryLineTypeHandle
        {
            get
            {
                return tertiaryLineTypeHandle;
            }

            set
            {
                tertiaryLineTypeHandle = value;
            }
        }

        /// <summary>
        /// Fallback for ArrowBlockHandle; ResolveHeaderReferences prefixes it with a fixed lookup
        /// string before searching blocks by name.
        /// </summary>
        public string ArrowBlockName
        {
            get
            {
                return arrowBlockName;
            }

            set
            {
                arrowBlockName = value;
            }
        }

        public ulong ArrowBlockHandle
        {
            get
            {
                return arrowBlockHandle;
            }

            set
            {
                arrowBlockHandle = value;
            }
        }

        public string FirstArrowBlockName
        {
            get
            {
                return firstArrowBlockName;
            }

            set
            {
                firstArrowBlockName = value;
            }
        }

        public ulong FirstArrowBlockHandle
        {
            get
            {
                return firstArrowBlockHandle;
            }

            set
            {
                firstArrowBlockHandle = value;
            }
        }

        public string SecondArrowBlockName
        {
            get
            {
                return secondArrowBlockName;
            }

            set
            {
                secondArrowBlockName = value;
            }
        }

        public ulong SecondArrowBlockHandle
        {
            get
            {
                return secondArrowBlockHandle;
            }

            set
            {
                secondArrowBlockHandle = value;
            }
        }

        public string DimensionLineLineTypeName
        {
            get
            {
                return dimensionLineLineTypeName;
            }

            set
            {
                dimensionLineLineTypeName = value;
            }
        }

        public ulong DimensionLineLineTypeHandle
        {
            get
            {
                return dimensionLineLineTypeHandle;
            }

            set
            {
                dimensionLineLineTypeHandle = value;
            }
        }

        public string FirstExtensionLineLineTypeName
        {
            get
            {
                return firstExtensionLineLineTypeName;
            }

            set
            {
                firstExtensionLineLineTypeName = value;
            }
        }

        public ulong FirstExtensionLineLineTypeHandle
        {
            get
            {
                return firstExtensionLineLineTypeHandle;
            }

            set
            {
                firstExtensionLineLineTypeHandle = value;
            }
        }

        public string SecondExtensionLineLineTypeName
        {
            get
            {
                return secondExtensionLineLineTypeName;
            }

            set
            {
                secondExtensionLineLineTypeName = value;
            }
        }

        public ulong SecondExtensionLineLineTypeHandle
        {
            get
            {
                return secondExtensionLineLineTypeHandle;
            }

            set
            {
                secondExtensionLineLineTypeHandle = value;
            }
        }

        public string LeaderArrowBlockName
        {
            get
            {
                return leaderArrowBlockName;
            }

            set
            {
                leaderArrowBlockName = value;
            }
        }

        public ulong LeaderArrowBlockHandle
        {
            get
            {
                return leaderArrowBlockHandle;
            }

            set
            {
                leaderArrowBlockHandle = value;
            }
        }

        public string TextStyleName
        {
            get
            {
                return textStyleName;
            }

            set
            {
                textStyleName = value;
            }
        }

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

        /// <summary>
        /// When both this name and CurrentLayerHandle are empty or zero, ResolveHeaderReferences
        /// sets the header's current layer to null.
        /// </summary>
        public string CurrentLayerName
        {
            get
            {
                return currentLayerName;
            }

            set
            {
                currentLayerName = value;
            }
        }

        public ulong CurrentLayerHandle
        {
            get
            {
                return currentLayerHandle;
            }

            set
            {
                currentLayerHandle = value;
            }
        }

        public string CurrentTextStyleName
        {
            get
            {
                return currentTextStyleName;
            }

            set
            {
                currentTextStyleName = value;
            }
        }

        public ulong CurrentTextStyleHandle
        {
            get
            {
                return currentTextStyleHandle;
            }

            set
            {
                currentTextStyleHandle = value;
            }
        }

        public string CurrentEntityLineTypeName
        {
            get
            {
                return currentEntityLineTypeName;
            }

            set
            {
                currentEntityLineTypeName = value;
            }
        }

        public ulong CurrentEntityLineTypeHandle
        {
            get
            {
                return currentEntityLineTypeHandle;
            }

            set
            {
                currentEntityLineTypeHandle = value;
            }
        }

        /// <summary>
        /// Read twice at the end of loading: once to set model.CurrentDimensionStyle and again to
        /// set Header.DimensionStyle.
        /// </summary>
        public string DimensionStyleName
        {
            get
            {
                return currentDimstyleName;
            }

            set
            {
                currentDimstyleName = value;
            }
        }

        public ulong DimensionStyleHandle
        {
            get
            {
                return currentDimstyleHandle;
            }

            set
            {
                currentDimstyleHandle = value;
            }
        }

        public string CurrentMultilineStyleName
        {
            get
            {
                return currentMlStyleName;
            }

            set
            {
                currentMlStyleName = value;
            }
        }

        public ulong CurrentMultilineStyleHandle
        {
            get
            {
                return currentMlStyleHandle;
            }

            set
            {
                currentMlStyleHandle = value;
            }
        }

        /// <summary>
        /// Unlike the current layer, an empty name with a zero handle leaves the header UCS as it
        /// was.
        /// </summary>
        public string UcsName
        {
            get
            {
                return ucsName;
            }

            set
            {
                ucsName = value;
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

        public string PaperSpaceUcsName
        {
            get
            {
                return paperSpaceUcsName;
            }

            set
            {
                paperSpaceUcsName = value;
            }
        }

        public ulong PaperSpaceUcsHandle
        {
            get
            {
                return paperSpaceUcsHandle;
            }

            set
            {
                paperSpaceUcsHandle = value;
            }
        }

        public string UcsBaseName
        {
            get
            {
                return ucsBaseName;
            }

            set
            {
                ucsBaseName = value;
            }
        }

        public ulong UcsBaseHandle
        {
            get
            {
                return ucsBaseHandle;
            }

            set
            {
                ucsBaseHandle = value;
            }
        }

        public string PaperSpaceUcsBaseName
        {
            get
            {
                return paperSpaceUcsBaseName;
            }

            set
            {
                paperSpaceUcsBaseName = value;
            }
        }

        public ulong PaperSpaceUcsBaseHandle
        {
            get
            {
                return paperSpaceUcsBaseHandle;
            }

            set
            {
                paperSpaceUcsBaseHandle = value;
            }
        }

        public ulong DiscardedHandleOne
        {
            get
            {
                return discardedHandleOne;
            }

            set
            {
                discardedHandleOne = value;
            }
        }

        public ulong DiscardedHandleTwo
        {
            get
            {
                return discardedHandleTwo;
            }

            set
            {
                discardedHandleTwo = value;
            }
        }

        /// <summary>
        /// When 0, the header value is taken from an entry of a named sub-dictionary of the root
        /// dictionary instead.
        /// </summary>
        public ulong InterfereObjectStyleHandle
        {
            get
            {
                return modelDrawingInterfereObjectStyleHandle;
            }

            set
            {
                modelDrawingInterfereObjectStyleHandle = value;
            }
        }

        /// <summary>
        /// Backs the viewport style handle, which ResolveHeaderReferences stores in
        /// Header.InterfereViewportStyle.
        /// </summary>
        public ulong InterfereObjectStyleHandleAlt
        {
            get
            {
                return modelDrawingInterfereViewportStyleHandle;
            }

            set
            {
                modelDrawingInterfereViewportStyleHandle = value;
            }
        }

        /// <summary>
        /// Resolved with model.GetUcsWithName and stored as the OrthographicReference of the
        /// header's paper-space UCS.
        /// </summary>
        public string OrthographicPaperSpaceUcsName
        {
            get
            {
                return autoOrthographicReferenceUcsNameAtYAxis;
            }

            set
            {
                autoOrthographicReferenceUcsNameAtYAxis = value;
            }
        }

        /// <summary>
        /// Resolved with model.GetUcsWithName and stored as the OrthographicReference of the header
        /// UCS.
        /// </summary>
        public string OrthographicUcsName
        {
            get
            {
                return autoUCSDefinitionOrthoViewTypeUCSConventionAtTop;
            }

            set
            {
                autoUCSDefinitionOrthoViewTypeUCSConventionAtTop = value;
            }
        }

        /// <summary>
        /// Holds the enum's default until SetVersion runs, and every version flag below stays false
        /// until then.
        /// </summary>
        public DxfVersion Version
        {
            get { return dxfVersion; }
        }

        public bool IsVersion12To14
        {
            get { return is12To14Version; }
        }

        public bool IsVersion15
        {
            get { return is15Version; }
        }

        public bool IsVersion15OrLater
        {
            get { return is15OrLaterVersion; }
        }

        public bool IsVersion18OrLater
        {
            get { return is18OrLaterVersion; }
        }

        public bool IsVersion21OrLater
        {
            get { return is21OrLaterVersion; }
        }

        public bool ReadFlag
        {
            get
            {
                return readFlag;
            }
            set
            {
                readFlag = value;
            }
        }

        /// <summary>
        /// Copied onto the active layout at the end of FinalizeDocument, but only when that layout
        /// is a paper-space layout.
        /// </summary>
        public LayoutOptions LayoutOptions
        {
            get
            {
                return paperSpaceDrawingSettings;
            }
            set
            {
                paperSpaceDrawingSettings = value;
            }
        }

        /// <summary>
        /// Derives every flag from one value using the enum order. For Dxf15, IsVersion15 and
        /// IsVersion15OrLater are true while IsVersion12To14 and IsVersion18OrLater are false; for
        /// Dxf21, all three OrLater flags are true.
        /// </summary>
        public void SetVersion(DxfVersion version)
        {
            dxfVersion = version;
            is12To14Version = version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14;
            is15Version = version == DxfVersion.Dxf15;
            is15OrLaterVersion = version >= DxfVersion.Dxf15;
            is18OrLaterVersion = version >= DxfVersion.Dxf18;
            is21OrLaterVersion = version >= DxfVersion.Dxf21;
        }

        public void AddEntityBuilder(HandledObjectBuilder builder)
        {
            // Wraps the builder together with its own object so that handle, instance and order
            // lookups all resolve to this builder.
            ObjectBuilder2 objectBuilder = new ObjectBuilder2(builder.HandledObject, builder);
            RegisterObject(objectBuilder);
        }

        /// <summary>
        /// Records a builder in all three registries. Example: registering handles 0x1F and then
        /// 0x10 leaves handleCount at 0x1F, so the header seed later becomes 0x20.
        /// </summary>
        public void RegisterObject(ObjectBuilder2 builder)
        {
            DxfHandledObject dxfHandledObject = builder.HandledObject;
            ulong handle = dxfHandledObject.Handle;
            if (handle != 0)
            {
                handledObjectBuilders[handle] = builder;
                if (handle > handleCount)
                {
                    handleCount = handle;
                }
            }
            // Builders can also be created without assigned handles, use the object instance for lookup  ...
            handledObjectBuilderPerInstance[dxfHandledObject] = builder;
            // ... but we also need the objects in the same order as parsed.
            handledObjectBuildersInOrder.AddLast(builder);
        }

        /// <summary>
        /// Does nothing for an object that was never registered. Otherwise it detaches the
        /// builder's list node from the list that node belongs to, so that list no longer yields
        /// the builder, and drops the instance and handle map entries.
        /// </summary>
        public void UnregisterObject(DxfHandledObject handledObject)
        {
            ObjectBuilder2 builder;
            if (handledObjectBuilderPerInstance.TryGetValue(handledObject, out builder))
            {
                if (builder.Builder != null && builder.Builder.ListNode != null)
                {
                    builder.Builder.ListNode.List.Remove(builder.Builder.ListNode);
                    builder.Builder.ListNode = null;
                }

                handledObjectBuilderPerInstance.Remove(handledObject);
                if (handledObject.Handle != 0)
                {
                    handledObjectBuilders.Remove(handledObject.Handle);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown handle without adding a message, unlike GetHandledObject.
        /// </summary>
        public DxfHandledObject FindObjectByHandle(ulong handle)
        {
            DxfHandledObject handledObject = null;
            ObjectBuilder2 builder;
            if (handledObjectBuilders.TryGetValue(handle, out builder))
            {
                handledObject = builder.HandledObject;
            }
            return handledObject;
        }

        /// <summary>
        /// Returns the object only when it is registered and of type T. Both failures add a warning
        /// and return null, and handle 0 is never in the map, so callers check for 0 first to avoid
        /// a spurious unresolved-reference warning.
        /// </summary>
        public T GetHandledObject<T>(ulong handle)
            where T : DxfHandledObject
        {
            ObjectBuilder2 builder;
            if (handledObjectBuilders.TryGetValue(handle, out builder))
            {
                DxfHandledObject dxfHandledObject = builder.HandledObject;
                if (dxfHandledObject is T)
                {
                    return (T)dxfHandledObject;
                }
                else
                {
                    // The message carries the expected type, and the parameters below add the
                    // actual type and instance.
                    DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Warning, "expected {0}", typeof(T));
                    message.Parameters.Add("actual_type", dxfHandledObject.GetType());
                    message.Parameters.Add("actual_instance", dxfHandledObject);
                    messages.Add(message);
                }
            }
            else
            {
                DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Warning, "unresolved reference {0} (handle)", handle);
                messages.Add(message);
            }
            return null;
        }

        /// <summary>
        /// Plain lookup without messages; null for unknown handles.
        /// </summary>
        public BuilderBase FindBuilderByHandle(ulong handle)
        {
            BuilderBase builder = null;
            ObjectBuilder2 objectBuilder;
            if (handledObjectBuilders.TryGetValue(handle, out objectBuilder))
            {
                builder = objectBuilder.Builder;
            }
            return builder;
        }

        /// <summary>
        /// An unknown handle gives null silently. A builder of another kind gives null plus a
        /// wrong-type warning, which includes the actual object only when the builder is a
        /// HandledObjectBuilder.
        /// </summary>
        public EntityBuilder FindReferenceBuilder(ulong handle)
        {
            BuilderBase handledObjectBuilder = FindBuilderByHandle(handle);
            EntityBuilder dxfEntityBuilder = handledObjectBuilder as EntityBuilder;
            if (!(handledObjectBuilder is EntityBuilder) && handledObjectBuilder != null)
            {
                DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Warning, "expected {0}", typeof(DxfEntity));
                HandledObjectBuilder builderWithInstance = handledObjectBuilder as HandledObjectBuilder;
                if (builderWithInstance != null)
                {
                    DxfHandledObject handledObject = builderWithInstance.HandledObject;
                    message.Parameters.Add("actual_type", handledObject.GetType());
                    message.Parameters.Add("actual_instance", handledObject);
                }
                messages.Add(message);
            }
            return dxfEntityBuilder;
        }

        /// <summary>
        /// Finds the entity that follows in a chain. An explicit OwnerHandle2 names the next
        /// entity, and an explicit 0 ends the chain. Without OwnerHandle2 the next handle in
        /// sequence is tried: an entity at 0x2A leads to a lookup of 0x2B.
        /// </summary>
        public EntityBuilder FindNextReferenceBuilder(EntityBuilder entityBuilder)
        {
            EntityBuilder nextEntityBuilder = null;
            if (entityBuilder != null)
            {
                if (entityBuilder.OwnerHandle2.HasValue)
                {
                    if (entityBuilder.OwnerHandle2.Value != 0)
                    {
                        nextEntityBuilder = FindReferenceBuilder(entityBuilder.OwnerHandle2.Value);
                    }
                }
                else
                {
                    nextEntityBuilder = FindReferenceBuilder(entityBuilder.HandledObject.Handle + 1);
                }
            }
            return nextEntityBuilder;
        }

        /// <summary>
        /// Returns the whole registry entry (object plus builder) or null.
        /// </summary>
        public ObjectBuilder2 FindObjectEntryByHandle(ulong handle)
        {
            ObjectBuilder2 handledObjectBuilder = null;
            handledObjectBuilders.TryGetValue(handle, out handledObjectBuilder);
            return handledObjectBuilder;
        }

        /// <summary>
        /// Merges the per-scale context data of the insert's attributes into per-attribute layers.
        /// Layer i collects the distinct scales, compared by reference, of the i-th attribute that
        /// has a scale dictionary. Calls for several inserts add to the same layers: attribute 0
        /// with scales A, B and then A, C gives layer 0 = A, B, C.
        /// </summary>
        private static void AddPartsToTopLayer(DxfInsert dxfBlockReference, List<List<DxfAnnotationScaleObjectContextData>> stackOfLayersWithScales)
        {
            int topLayerIndex = 0;
            foreach (DxfAttribute attribute in dxfBlockReference.Attributes)
            {
                // The false argument asks only for an existing dictionary, so attributes without
                // one yield null.
                var dictionary = DxfAnnotationScaleObjectContextData.GetScaleSpecificContextDataDictionary(attribute, false);
                // A layer list is created before the null check, but the index advances only for
                // attributes with a dictionary, so such an attribute shares the slot of the next
                // one.
                if (stackOfLayersWithScales.Count <= topLayerIndex)
                {
                    stackOfLayersWithScales.Add(new List<DxfAnnotationScaleObjectContextData>());
                }
                if (dictionary != null)
                {
                    // Every entry value is cast to DxfAttributeObjectContextData, so an entry of
                    // another type makes the cast throw.
                    foreach (var attributeObjectContextData in dictionary.Entries.Select(e => (DxfAttributeObjectContextData)e.Value))
                    {
                        if (attributeObjectContextData.Scale != null &&
                            !stackOfLayersWithScales[topLayerIndex].Any(scaleData => ReferenceEquals(scaleData.Scale, attributeObjectContextData.Scale)))
                        {
                            stackOfLayersWithScales[topLayerIndex].Add(attributeObjectContextData);
                            // Only the entry that starts a layer becomes the default; entries from
                            // later inserts are marked as not default.
                            attributeObjectContextData.IsDefault = stackOfLayersWithScales[topLayerIndex].Count == 1;
                            if (attributeObjectContextData.Mtext != null)
                            {
                                attributeObjectContextData.Mtext.IsDefault = stackOfLayersWithScales[topLayerIndex].Count == 1;
                            }
                        }
                    }
                    ++topLayerIndex;
                }
            }
        }

        /// <summary>
        /// Writes the collected layers back onto the attributes of an insert, in attribute order.
        /// It stops when the layers run out.
        /// </summary>
        private static void AddPartsFromTopLayer(DxfInsert dxfBlockReference, List<List<DxfAnnotationScaleObjectContextData>> stackOfLayersWithScales)
        {
            int topLayerIndex = 0;
            foreach (DxfAttribute attribute in dxfBlockReference.Attributes)
            {
                if (topLayerIndex >= stackOfLayersWithScales.Count)
                {
                    return;
                }
                // The index advances only past a nonempty layer, so once an empty layer is met
                // every later attribute checks that same empty layer and gets nothing.
                if (stackOfLayersWithScales[topLayerIndex].Count != 0)
                {
                    attribute.IsAnnotative = true;
                    // The true argument asks for the dictionary to be created if needed; it is
                    // cleared so it holds exactly the layer's data, each under the key "Scale".
                    DxfDictionary dictionary = DxfAnnotationScaleObjectContextData.GetScaleSpecificContextDataDictionary(attribute, true);
                    dictionary.Entries.Clear();
                    foreach (DxfAnnotationScaleObjectContextData attributeObjectContextData in stackOfLayersWithScales[topLayerIndex])
                    {
                        dictionary.Entries.Add(new DxfDictionaryEntry("Scale", attributeObjectContextData));
                    }
                    ++topLayerIndex;
                }
            }
        }

        /// <summary>
        /// Rebuilds annotative block references listed in the ACAD_SCALELIST root entry. For each
        /// listed insert it clones the first entity of the referenced block, gives the clone the
        /// insert's handle and owner, and points the insert's object reference at that clone. It
        /// gathers per-scale data from the block's entities and removes the block from
        /// AnonymousBlocks. It finishes by removing layers that map to a scale.
        /// </summary>
        public void ResolveAnnotativeBlocks()
        {
            // Null when the root has no such entry or its value is not an XRecord; in either case
            // nothing is changed.
            var dictionary = model.DictionaryRoot.Entries.GetFirst("ACAD_SCALELIST") != null ? model.DictionaryRoot.Entries.GetFirst("ACAD_SCALELIST").Value as DxfXRecord : null;
            if (dictionary == null)
            {
                return;
            }
            // One clone context is shared by all references, so an object cloned for one reference
            // is reused by the next, and its references are resolved once after the loop.
            CloneContext context = new CloneContext(model, model, ReferenceResolutionType.CloneMissing);
            foreach (DxfXRecordValue value in dictionary.Values)
            {
                // Only values with code 330 refer to objects; the cast below requires such a value
                // to hold a DxfHandledObject, and one that is not an insert is skipped.
                if (value.Code != 330)
                {
                    continue;
                }
                DxfHandledObject handledObject = (DxfHandledObject)value.Value;
                DxfInsert dxfBlockReference = handledObject as DxfInsert;
                if (dxfBlockReference == null)
                {
                    continue;
                }
                // A non-null result selects the annotative-scale path; otherwise the insert is
                // handled only if it carries the dimension viewport xdata checked in the else
                // branch.
                if (DxfScale.GetOrCreatePaperSpaceDrawingXdata(dxfBlockReference) != null)
                {
                    DxfEntity defaultClone = null;
                    DxfDictionary defaultScales = null;
                    List<List<DxfAnnotationScaleObjectContextData>> stackOfLayersWithScales = new
                        List<List<DxfAnnotationScaleObjectContextData>>();

                    var block = dxfBlockReference.Block;
                    foreach (DxfEntity entity in block.Entities)
                    {
                        if (defaultClone == null)
                        {
                            if (!(entity is IAnnotative))
                            {
                                // An actual entity in the block found.
                                break;
                            }
                            // Each scale referenced by the first entity's context data is
                            // registered as its own clone, so the cloned entity shares the model's
                            // scale objects instead of copying them.
                            var annotativeContextData = DxfAnnotationScaleObjectContextData.GetAnnotativeContextDataDictionary(entity);
                            if (annotativeContextData != null)
                            {
                                // Register referenced scales so that they don't get cloned.
                                foreach (var scale in annotativeContextData.Entries.Select(e => ((DxfAnnotationScaleObjectContextData)e.Value).Scale).Where(scale => context.GetExistingClone(scale) == null))
                                {
                                    context.RegisterClone(scale, scale);
                                }
                            }
                            defaultClone = (DxfEntity)entity.Clone(context);
                            // Taking over the reference's handle and owner lets the clone stand in
                            // place of the original insert.
                            defaultClone.SetHandle(handledObject.Handle);
                            defaultClone.SetOwnerObjectSoftReference(handledObject.OwnerObjectSoftReference);
                            defaultScales = DxfAnnotationScaleObjectContextData.GetAnnotativeContextDataDictionary(defaultClone);
                            // Without an annotative dictionary on the clone there is nothing to
                            // collect scales into, so the reference is left unchanged.
                            if (defaultScales == null)
                            {
                                defaultClone = null;
                                break;
                            }
                            // The clone's copied entries are dropped; the dictionary is refilled
                            // below from every entity of the same type, starting with the first
                            // entity, which falls through to the gathering step.
                            defaultScales.Entries.Clear();
                            ((IAnnotative)defaultClone).IsAnnotative = true;
                            DxfAnnotationScaleObjectContextData.AddAnnotativeScalesEmptyPaperSpaceEntityDataEntry(defaultClone);
                        }
                        else if (defaultClone.GetType() != entity.GetType())
                        {
                            // Entities of a different type than the clone add no scales.
                            continue;
                        }
                        var scaleSpecificDictionary = DxfAnnotationScaleObjectContextData.GetScaleSpecificContextDataDictionary(entity, false);
                        // Each matching entity contributes only its first scale entry. Example: a
                        // block of three texts, each with one scale, leaves three entries, and the
                        // first of them is marked default below.
                        if (scaleSpecificDictionary != null && scaleSpecificDictionary.Entries.Count != 0)
                        {
                            // We save ourselves the first scale, and use it as our new default.
                            var scaleData = scaleSpecificDictionary.Entries[0].Value as DxfAnnotationScaleObjectContextData;
                            if (scaleData != null)
                            {
                                defaultScales.Entries.Add(new DxfDictionaryEntry("Scale", scaleData));
                                // It is now owned by our default scales dictionary.
                                scaleData.SetOwnerObjectSoftReference(defaultScales);
                            }
                            // Nested blocks also have sub-groups of block references for scales, so keep track of that stack.
                            if (entity is DxfInsert)
                            {
                                AddPartsToTopLayer((DxfInsert)entity, stackOfLayersWithScales);
                            }
                        }
                    }
                    if (defaultClone != null)
                    {
                        // We have scales, meaning we can replace the reference instance.
                        DxfObjectReference.GetReference(handledObject).Value = defaultClone;
                        // Marking the first collected entry as default makes the clone's initial
                        // scale the one taken from the first matching entity.
                        if (defaultScales.Entries.Count > 0)
                        {
                            ((DxfAnnotationScaleObjectContextData)defaultScales.Entries[0].Value).IsDefault = true;
                        }

                        if (defaultClone is DxfInsert)
                        {
                            // The attributes are first set as annotative with their default data;
                            // AddPartsFromTopLayer then replaces their scale dictionaries with the
                            // collected layers.
                            foreach (DxfAttribute attribute in ((DxfInsert)defaultClone).Attributes)
                            {
                                attribute.SetDefaultAsAnnotative();
                            }
                            AddPartsFromTopLayer((DxfInsert)defaultClone, stackOfLayersWithScales);
                        }
                        // Remove from anonymous blocks list as well, so users won't manipulate it anymore.
                        model.AnonymousBlocks.Remove(block);
                    }
                }
                else
                {
                    DxfExtendedData associativeDimension;
                    // The lookup uses the model to identify the xdata application name; without
                    // that xdata the insert is skipped.
                    if (dxfBlockReference.ExtendedDataCollection.TryGetValue(model, "AcDbDimensionAssociatedViewportBlockReference", out associativeDimension))
                    {
                        DxfEntity defaultClone = null;
                        List<List<DxfAnnotationScaleObjectContextData>> stackOfLayersWithScales = new
                            List<List<DxfAnnotationScaleObjectContextData>>();
                        var block = dxfBlockReference.Block;
                        foreach (DxfEntity entity in block.Entities)
                        {
                            // Only nested inserts count: the first one is cloned as the
                            // replacement, and every one of them, the first included, adds its
                            // attributes' scales to the layers.
                            if (entity is DxfInsert)
                            {
                                if (defaultClone == null)
                                {
                                    defaultClone = (DxfEntity)entity.Clone(context);
                                    defaultClone.SetHandle(handledObject.Handle);
                                    defaultClone.SetOwnerObjectSoftReference(handledObject.OwnerObjectSoftReference);
                                }
                                AddPartsToTopLayer((DxfInsert)entity, stackOfLayersWithScales);
                            }
                        }
                        if (defaultClone != null)
                        {
                            // We have scales, meaning we can replace the reference instance.
                            DxfObjectReference.GetReference(handledObject).Value = defaultClone;
                            foreach (DxfAttribute attribute in ((DxfInsert)defaultClone).Attributes)
                            {
                                attribute.SetDefaultAsAnnotative();
                            }
                            AddPartsFromTopLayer((DxfInsert)defaultClone, stackOfLayersWithScales);
                            // Remove from anonymous blocks list as well, so users won't manipulate it anymore.
                            model.AnonymousBlocks.Remove(block);
                        }
                    }
                }
            }
            // Runs once after every reference has been rebuilt, so references among the clones are
            // resolved together.
            context.ResolveReferences();

            // Remove scale layers.
            foreach (var layerToRemove in model.Layers.Where(l => DxfScale.GetScaleFromScaleLayer(l) != null).ToArray())
            {
                DxfLayer scaleLayer;
                // A layer is removed only when a corresponding scale is found; the out value is
                // not used here.
                if (DxfScale.GetCorrespondingScale(layerToRemove, out scaleLayer) != null)
                {
                    model.Layers.Remove(layerToRemove);
                }
            }
        }

        /// <summary>
        /// Handle 0 is dropped, so the setter is never called and the reference keeps whatever
        /// value it had.
        /// </summary>
        public void AddReferenceResolution(ulong handle, Action<DxfObjectReference> referenceSetter)
        {
            if (handle != 0)
            {
                deferredActions.Add(new ObjectReferenceResolver(handle, referenceSetter));
            }
        }

        /// <summary>
        /// Unlike AddReferenceResolution, this queues the resolver even for handle 0 and leaves
        /// that case to the resolver.
        /// </summary>
        public void AddTypedReferenceResolution(ReferenceType referenceType, ulong handle, Action<DxfObjectTypedReference> referenceSetter)
        {
            deferredActions.Add(new TypedReferenceResolver(referenceType, handle, referenceSetter));
        }

        /// <summary>
        /// Completes the model after parsing. The order matters: geometry and deferred references
        /// come first, then tables, styles, header and app ids, dictionaries and groups, entities
        /// after block initialization, viewports, layouts, header references, groups, post-process
        /// actions and finally repair. Later steps look up objects that earlier steps resolve.
        /// </summary>
        public void FinalizeDocument()
        {
            // Runs first so that objects whose ACIS data fails to restore are unregistered before
            // anything can resolve a reference to them.
            ResolveGeometry();
            foreach (BuilderBase action in deferredActions)
            {
                action.ResolveReferences(this);
            }
            ResolveTableBuilders();
            foreach (BlockBeginBuilder styleBuilder in styleBuilders)
            {
                styleBuilder.ResolveReferences(this);
            }
            if (headerBuilder != null)
            {
                headerBuilder.ResolveReferences(this);
            }
            if (appIdTableBuilder != null)
            {
                appIdTableBuilder.ResolveReferences(this);
            }

            // Paired with EndUpdateShapeFile at the end of ResolveHeaderReferences, so every step
            // in between runs inside that update.
            model.BeginUpdateShapeFile(true);

            if (primaryLineTypeHandle != 0)
            {
                model.SetPrimaryLineType(GetHandledObject<DxfLineType>(primaryLineTypeHandle));
            }
            if (secondaryLineTypeHandle != 0)
            {
                model.SetSecondaryLineType(GetHandledObject<DxfLineType>(secondaryLineTypeHandle));
            }
            if (tertiaryLineTypeHandle != 0)
            {
                model.SetTertiaryLineType(GetHandledObject<DxfLineType>(tertiaryLineTypeHandle));
            }
            // Fallback when no builder has set the root dictionary: the object at handle 12
            // (decimal) is used if it has no owner and is a dictionary. The explicit cast requires
            // any builder at that handle to be a HandledObjectBuilder.
            if (model.DictionaryRoot == null)
            {
                HandledObjectBuilder rootBuilder = (HandledObjectBuilder)FindBuilderByHandle(12);
                if (rootBuilder != null && rootBuilder.OwnerHandle == 0)
                {
                    DxfDictionary rootDictionary = rootBuilder.HandledObject as DxfDictionary;
                    if (rootDictionary != null)
                    {
                        model.DictionaryRoot = rootDictionary;
                    }
                }
            }
            // Dictionaries are resolved before the group builders, and CompleteLoad runs only
            // after both passes so that entries pointing at groups are already set.
            foreach (DictionaryBuilder dictionaryBuilder in dictionaryBuilders)
            {
                ((BuilderBase)dictionaryBuilder).ResolveReferences(this);
            }
            foreach (DictionaryEntryBuilder groupBuilder in groupBuilders)
            {
                ((BuilderBase)groupBuilder).ResolveReferences(this);
            }
            foreach (DictionaryBuilder dictionaryBuilder in dictionaryBuilders)
            {
                ((DxfDictionary)dictionaryBuilder.HandledObject).CompleteLoad();
            }
            model.UpdateTableReferences();

            // A nonzero handle takes precedence; if it does not resolve, the model's current style
            // is kept and the name is not tried. The name is used only when the handle is 0.
            if (currentDimstyleHandle != 0)
            {
                var style = GetHandledObject<DxfDimensionStyle>(currentDimstyleHandle);
                if (style != null)
                {
                    model.CurrentDimensionStyle = style;
                }
            }
            else
            {
                DxfDimensionStyle dimstyle;
                if (!string.IsNullOrEmpty(currentDimstyleName) && model.DimensionStyles.TryGetValue(currentDimstyleName, out dimstyle))
                {
                    model.CurrentDimensionStyle = dimstyle;
                }
            }

            // False is passed to both InitializeBlocks and CreateDefaultObjects below.
            bool replaceExisting = false;
            if (currentSectionObject != null)
            {
                currentSectionObject.ResolveReferences(this);
            }
            model.InitializeBlocks(replaceExisting);
            // Entity builders are resolved only after model.InitializeBlocks has run.
            foreach (HandledObjectBuilder entityBuilder in entityBuilders)
            {
                ((BuilderBase)entityBuilder).ResolveReferences(this);
            }
            // Excluded entities are removed only after every entity builder has resolved, so no
            // entity is dropped while others still refer to it.
            foreach (BlockContentBuilder tableBuilder in TableBuilders)
            {
                tableBuilder.RemoveExcludedEntities();
            }
            foreach (ViewportBuilder blockRecordBuilder in blockRecordBuilders)
            {
                blockRecordBuilder.ResolveReferences(this);
            }
            if (viewportTableBuilder != null)
            {
                viewportTableBuilder.ResolveReferences(this);
            }
            foreach (ViewportHeaderBuilder viewportEntry in viewportEntityHeaderBuilders)
            {
                viewportEntry.ResolveReferences(this);
            }
            // Viewport entries are reordered only for Dxf15 and earlier.
            if (dxfVersion <= DxfVersion.Dxf15)
            {
                OrderViewportEntries();
            }

            DxfDictionary layoutDictionary = model.LayoutDictionary;
            List<DxfBlock> paperSpaceBlocks = new List<DxfBlock>();
            DxfBlock modelSpaceBlock = null;
            // Splits the anonymous blocks by space. If several model-space blocks exist, the last
            // one enumerated wins.
            foreach (DxfBlock block in model.AnonymousBlocks)
            {
                if (block.IsPaperSpaceBlock)
                {
                    paperSpaceBlocks.Add(block);
                }
                else if (block.IsModelSpaceBlock)
                {
                    modelSpaceBlock = block;
                }
            }
            // Sorted by name in descending order, ignoring case, because AssignLayoutBlock takes
            // from the end of the list. With names C, A, B the list becomes C, B, A, so layouts
            // receive A, then B, then C.
            paperSpaceBlocks.Sort((x, y) => -string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase));
            // Layouts come from the layout dictionary when the model has one; the parsed Layouts
            // list is used only otherwise.
            if (layoutDictionary != null)
            {
                foreach (IDictionaryEntry entry in layoutDictionary.Entries)
                {
                    if (entry.Value != null)
                    {
                        DxfLayout layout = entry.Value as DxfLayout;
                        if (layout != null)
                        {
                            AssignLayoutBlock(layout, modelSpaceBlock, paperSpaceBlocks);
                            model.Layouts.Add(layout);
                        }
                    }
                }
            }
            else
            {
                foreach (DxfLayout layout in layouts)
                {
                    AssignLayoutBlock(layout, modelSpaceBlock, paperSpaceBlocks);
                    model.Layouts.Add(layout);
                }
            }
            OnLayoutsLoaded();

            // Both activation steps run only for an active model.
            bool isActive = model.Active;
            if (isActive)
            {
                model.ActivateLayouts();
            }
            if (isActive)
            {
                model.UpdateActiveViewport();
            }
            model.Header.DimensionStyleOverrides.UpdateOverrideFlags();
            // Example: if the highest registered handle is 0x1F, new objects start at 0x20.
            model.Header.HandleSeed = handleCount + 1;
            ResolveHeaderReferences();
            model.UpdateObjectReferences();
            model.CreateDefaultObjects(replaceExisting);

            DxfGroupCollection groups = model.Groups;
            // Entries are iterated from a copied list. A group whose name is already taken gets a
            // generated name, repeated until an unused one is found, and a warning records the old
            // and new names.
            foreach (IDictionaryEntry entry in new List<IDictionaryEntry>(model.GroupDictionary.Entries))
            {
                DxfGroup group = ((DxfDictionaryEntry)entry).Value as DxfGroup;
                if (group != null)
                {
                    if (!groups.Contains(group.Name))
                    {
                        groups.Add(group);
                    }
                    else
                    {
                        string originalName = group.Name;
                        string newName;
                        do
                        {
                            // Each try consumes one NextIdentifier value formatted into a
                            // lookup-string template, so numbers keep rising across duplicates.
                            newName = string.Format(StringLookup.GetString(72414), NextIdentifier());
                        }
                        while (groups.Contains(newName));
                        group.Name = newName;
                        groups.Add(group);
                        DxfMessage message = new DxfMessage(DxfStatus.AuditRepairedDuplicateName, Severity.Warning);
                        message.Parameters.Add(StringLookup.GetString(72395), StringLookup.GetString(72373));
                        message.Parameters.Add(StringLookup.GetString(72379), originalName);
                        message.Parameters.Add(StringLookup.GetString(72366), group.Name);
                        messages.Add(message);
                    }
                }
            }
            OnGroupsLoaded();
            RunPostProcessActions();
            model.SummaryInfo.Initialize(model);
            // The options collected while parsing apply only when the active layout is a
            // paper-space layout.
            if (model.ActiveLayout != null && model.ActiveLayout.PaperSpace)
            {
                model.ActiveLayout.Options = paperSpaceDrawingSettings;
            }
            // Repair runs last, over the fully linked model, and reports into the same message
            // collection.
            model.Repair(messages);
        }

        /// <summary>
        /// Actions run in the order they were added and receive this reader for lookups.
        /// </summary>
        private void RunPostProcessActions()
        {
            foreach (PostProcessAction action in postProcessActions)
            {
                action.Invoke(this);
            }
        }

        /// <summary>
        /// Gives an owner block only to layouts that have none. A layout whose name matches a
        /// lookup string, ignoring case, gets the model-space block. Every other layout takes the
        /// last paper-space block in the list and removes it, so no block is given twice, and
        /// layouts beyond the number of blocks stay without one.
        /// </summary>
        private void AssignLayoutBlock(DxfLayout layout, DxfBlock modelSpaceBlock, List<DxfBlock> paperSpaceBlocks)
        {
            if (layout.OwnerBlock == null)
            {
                if (string.Compare(layout.Name, StringLookup.GetString(72198), StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (modelSpaceBlock != null)
                    {
                        layout.OwnerBlock = modelSpaceBlock;
                    }
                }
                else if (paperSpaceBlocks.Count > 0)
                {
                    layout.OwnerBlock = paperSpaceBlocks[paperSpaceBlocks.Count - 1];
                    paperSpaceBlocks.RemoveAt(paperSpaceBlocks.Count - 1);
                }
            }
        }

        /// <summary>
        /// Null entries in the entity builder collection are skipped; each remaining object applies
        /// its own ownership against the model.
        /// </summary>
        public void ApplyEntityOwnership()
        {
            foreach (HandledObjectBuilder entityBuilder in entityBuilders.Where(builder => builder != null))
            {
                entityBuilder.HandledObject.ApplyOwnership(model, this);
            }
        }

        /// <summary>
        /// Subclasses can override this; the base version resolves every table builder in list
        /// order.
        /// </summary>
        protected virtual void ResolveTableBuilders()
        {
            foreach (BlockContentBuilder tableBuilder in TableBuilders)
            {
                tableBuilder.ResolveReferences(this);
            }
        }

        /// <summary>
        /// Reorders the viewport entries when the viewport table lists more than one handle.
        /// Entries missing from the table are dropped. Entries without a viewport go first, then
        /// the chain starting at ActiveViewportHandle and following each ViewHandle, then the rest
        /// in their existing order. Example: active 0x30 with ViewHandle 0x31, whose ViewHandle is
        /// 0, gives the detached entries, then 0x30, then 0x31, then the others.
        /// </summary>
        private void OrderViewportEntries()
        {
            if (viewportTableBuilder != null && viewportTableBuilder.Handles.Count > 1)
            {
                // Iterates backwards so RemoveAt does not shift indices that are still to be
                // visited.
                for (int i = viewportEntityHeaderBuilders.Count - 1; i >= 0; i--)
                {
                    ViewportHeaderBuilder entry = viewportEntityHeaderBuilders[i];
                    if (!viewportTableBuilder.Handles.Contains(entry.HandledObject.Handle))
                    {
                        viewportEntityHeaderBuilders.RemoveAt(i);
                    }
                }
                List<ViewportHeaderBuilder> orderedEntries = new List<ViewportHeaderBuilder>();
                // Also backwards, so the detached entries end up in reverse list order.
                for (int i = viewportEntityHeaderBuilders.Count - 1; i >= 0; i--)
                {
                    ViewportHeaderBuilder entry = viewportEntityHeaderBuilders[i];
                    if (((DxfViewportEntityHeader)entry.HandledObject).Viewport == null)
                    {
                        viewportEntityHeaderBuilders.RemoveAt(i);
                        orderedEntries.Add(entry);
                    }
                }
                if (activeViewportHandle != 0)
                {
                    // The cast assumes the builder at the active handle is a viewport header
                    // builder.
                    ViewportHeaderBuilder current = (ViewportHeaderBuilder)FindBuilderByHandle(activeViewportHandle);
                    if (current != null)
                    {
                        orderedEntries.Add(current);
                        viewportEntityHeaderBuilders.Remove(current);
                        // The walk stops at handle 0, at a self reference, at an unknown
                        // handle, or at an entry that is already ordered.
                        while (current.ViewHandle != 0 && current.ViewHandle != current.HandledObject.Handle)
                        {
                            current = (ViewportHeaderBuilder)FindBuilderByHandle(current.ViewHandle);
                            if (current == null || orderedEntries.Contains(current))
                            {
                                break;
                            }
                            orderedEntries.Add(current);
                            viewportEntityHeaderBuilders.Remove(current);
                        }
                    }
                }
                // Entries not yet placed keep their relative order and are appended, and the
                // reordered list replaces the field.
                orderedEntries.AddRange(viewportEntityHeaderBuilders);
                viewportEntityHeaderBuilders = orderedEntries;
            }
        }

        /// <summary>
        /// Turns the handle/name pairs stored during parsing into header objects. A nonzero handle
        /// always wins over the name. A handle that fails to resolve assigns null for arrows, line
        /// types, layer and multiline style, but keeps the previous value for text and UCS styles.
        /// When both are missing, the current layer, text style, line type and multiline style
        /// become null, and the dimension style falls back to model.CurrentDimensionStyle.
        /// </summary>
        private void ResolveHeaderReferences()
        {
            DxfDimensionStyleOverrides overrides = model.Header.DimensionStyleOverrides;
            if (arrowBlockHandle != 0)
            {
                DxfBlock block = GetHandledObject<DxfBlock>(arrowBlockHandle);
                overrides.ArrowBlock = block;
            }
            else if (!string.IsNullOrEmpty(arrowBlockName))
            {
                // Block names are looked up with a fixed prefix from the string table joined to
                // the stored name.
                overrides.ArrowBlock = model.GetBlockWithName(StringLookup.GetString(72192) + arrowBlockName);
            }
            if (firstArrowBlockHandle != 0)
            {
                DxfBlock block = GetHandledObject<DxfBlock>(firstArrowBlockHandle);
                overrides.FirstArrowBlock = block;
            }
            else if (!string.IsNullOrEmpty(firstArrowBlockName))
            {
                overrides.FirstArrowBlock = model.GetBlockWithName(StringLookup.GetString(72192) + firstArrowBlockName);
            }
            if (secondArrowBlockHandle != 0)
            {
                DxfBlock block = GetHandledObject<DxfBlock>(secondArrowBlockHandle);
                overrides.SecondArrowBlock = block;
            }
            else if (!string.IsNullOrEmpty(secondArrowBlockName))
            {
                overrides.SecondArrowBlock = model.GetBlockWithName(StringLookup.GetString(72192) + secondArrowBlockName);
            }
            if (dimensionLineLineTypeHandle != 0)
            {
                DxfLineType lineType = GetHandledObject<DxfLineType>(dimensionLineLineTypeHandle);
                overrides.DimensionLineLineType = lineType;
            }
            else if (!string.IsNullOrEmpty(dimensionLineLineTypeName))
            {
                overrides.DimensionLineLineType = model.GetLineTypeWithName(dimensionLineLineTypeName);
            }
            if (firstExtensionLineLineTypeHandle != 0)
            {
                DxfLineType lineType = GetHandledObject<DxfLineType>(firstExtensionLineLineTypeHandle);
                overrides.FirstExtensionLineLineType = lineType;
            }
            else if (!string.IsNullOrEmpty(firstExtensionLineLineTypeName))
            {
                overrides.FirstExtensionLineLineType = model.GetLineTypeWithName(firstExtensionLineLineTypeName);
            }
            if (secondExtensionLineLineTypeHandle != 0)
            {
                DxfLineType lineType = GetHandledObject<DxfLineType>(secondExtensionLineLineTypeHandle);
                overrides.SecondExtensionLineLineType = lineType;
            }
            else if (!string.IsNullOrEmpty(secondExtensionLineLineTypeName))
            {
                overrides.SecondExtensionLineLineType = model.GetLineTypeWithName(secondExtensionLineLineTypeName);
            }
            if (leaderArrowBlockHandle != 0)
            {
                DxfBlock block = GetHandledObject<DxfBlock>(leaderArrowBlockHandle);
                overrides.LeaderArrowBlock = block;
            }
            else if (leaderArrowBlockName != null)
            {
                overrides.LeaderArrowBlock = model.GetBlockWithName(StringLookup.GetString(72192) + leaderArrowBlockName);
            }
            if (textStyleHandle != 0)
            {
                DxfTextStyle style = GetHandledObject<DxfTextStyle>(textStyleHandle);
                if (style != null)
                {
                    overrides.TextStyle = style;
                }
            }
            else if (!string.IsNullOrEmpty(textStyleName))
            {
                // A name that matches no style leaves the override unchanged, because only a
                // non-null result is assigned.
                DxfTextStyle style = model.GetTextStyleWithName(textStyleName);
                if (style != null)
                {
                    overrides.TextStyle = style;
                }
            }

            if (currentLayerHandle != 0)
            {
                model.Header.CurrentLayer = GetHandledObject<DxfLayer>(currentLayerHandle);
            }
            else if (!string.IsNullOrEmpty(currentLayerName))
            {
                DxfLayer layer;
                // TryGetValue leaves layer null when the name is unknown, so an unknown name
                // clears the current layer.
                model.Layers.TryGetValue(currentLayerName, out layer);
                model.Header.CurrentLayer = layer;
            }
            else
            {
                model.Header.CurrentLayer = null;
            }
            if (currentTextStyleHandle != 0)
            {
                model.Header.CurrentTextStyle = GetHandledObject<DxfTextStyle>(currentTextStyleHandle);
            }
            else if (!string.IsNullOrEmpty(currentTextStyleName))
            {
                DxfTextStyle style;
                model.TextStyles.TryGetValue(currentTextStyleName, out style);
                model.Header.CurrentTextStyle = style;
            }
            else
            {
                model.Header.CurrentTextStyle = null;
            }
            if (currentEntityLineTypeHandle != 0)
            {
                model.Header.CurrentEntityLineType = GetHandledObject<DxfLineType>(currentEntityLineTypeHandle);
            }
            else if (!string.IsNullOrEmpty(currentEntityLineTypeName))
            {
                DxfLineType lineType;
                model.LineTypes.TryGetValue(currentEntityLineTypeName, out lineType);
                model.Header.CurrentEntityLineType = lineType;
            }
            else
            {
                model.Header.CurrentEntityLineType = null;
            }
            if (currentDimstyleHandle != 0)
            {
                var style = GetHandledObject<DxfDimensionStyle>(currentDimstyleHandle);
                if (style != null)
                {
                    model.Header.DimensionStyle = style;
                }
            }
            else if (!string.IsNullOrEmpty(currentDimstyleName))
            {
                DxfDimensionStyle dimstyle;
                if (model.DimensionStyles.TryGetValue(currentDimstyleName, out dimstyle))
                {
                    model.Header.DimensionStyle = dimstyle;
                }
            }
            else
            {
                // Uses the style FinalizeDocument already stored as model.CurrentDimensionStyle.
                model.Header.DimensionStyle = model.CurrentDimensionStyle;
            }
            if (currentMlStyleHandle != 0)
            {
                model.Header.CurrentMultilineStyle = GetHandledObject<DxfMLineStyle>(currentMlStyleHandle);
            }
            else if (!string.IsNullOrEmpty(currentMlStyleName))
            {
                DxfMLineStyle mlStyle = model.MLineStyles.Find(currentMlStyleName);
                model.Header.CurrentMultilineStyle = mlStyle;
            }
            else
            {
                model.Header.CurrentMultilineStyle = null;
            }
            if (ucsHandle != 0)
            {
                var ucs = GetHandledObject<DxfUcs>(ucsHandle);
                if (ucs != null)
                {
                    model.Header.Ucs = ucs;
                }
            }
            else
            {
                DxfUcs ucs;
                if (!string.IsNullOrEmpty(ucsName) && model.UcsCollection.TryGetValue(ucsName, out ucs))
                {
                    model.Header.Ucs = ucs;
                }
            }
            if (paperSpaceUcsHandle != 0)
            {
                var ucs = GetHandledObject<DxfUcs>(paperSpaceUcsHandle);
                if (ucs != null)
                {
                    model.Header.PaperSpaceUcs = ucs;
                }
            }
            else
            {
                DxfUcs ucs;
                if (!string.IsNullOrEmpty(paperSpaceUcsName) && model.UcsCollection.TryGetValue(paperSpaceUcsName, out ucs))
                {
                    model.Header.PaperSpaceUcs = ucs;
                }
            }
            if (ucsBaseHandle != 0)
            {
                var ucs = GetHandledObject<DxfUcs>(ucsBaseHandle);
                if (ucs != null)
                {
                    model.Header.UcsBase = ucs;
                }
            }
            else
            {
                DxfUcs ucs;
                if (!string.IsNullOrEmpty(ucsBaseName) && model.UcsCollection.TryGetValue(ucsBaseName, out ucs))
                {
                    model.Header.UcsBase = ucs;
                }
            }
            if (paperSpaceUcsBaseHandle != 0)
            {
                var ucs = GetHandledObject<DxfUcs>(paperSpaceUcsBaseHandle);
                if (ucs != null)
                {
                    model.Header.PaperSpaceUcsBase = ucs;
                }
            }
            else
            {
                DxfUcs ucs;
                if (!string.IsNullOrEmpty(paperSpaceUcsBaseName) && model.UcsCollection.TryGetValue(paperSpaceUcsBaseName, out ucs))
                {
                    model.Header.PaperSpaceUcsBase = ucs;
                }
            }

            // A nonzero handle is resolved without a warning. With handle 0 the value comes from
            // an entry in a named sub-dictionary of the root, or null if any level is missing.
            model.Header.InterfereObjectStyle = (modelDrawingInterfereObjectStyleHandle != 0) ? FindObjectByHandle(modelDrawingInterfereObjectStyleHandle) : GetDictionaryObject(StringLookup.GetString(72694));
            model.Header.InterfereViewportStyle = (modelDrawingInterfereViewportStyleHandle != 0) ? FindObjectByHandle(modelDrawingInterfereViewportStyleHandle) : GetDictionaryObject(StringLookup.GetString(72675));

            // Applied only for a nonempty name, after the paper-space UCS above has been resolved.
            if (!string.IsNullOrEmpty(autoOrthographicReferenceUcsNameAtYAxis))
            {
                model.Header.PaperSpaceUcs.OrthographicReference = model.GetUcsWithName(autoOrthographicReferenceUcsNameAtYAxis);
            }
            if (!string.IsNullOrEmpty(autoUCSDefinitionOrthoViewTypeUCSConventionAtTop))
            {
                model.Header.Ucs.OrthographicReference = model.GetUcsWithName(autoUCSDefinitionOrthoViewTypeUCSConventionAtTop);
            }

            // Closes the update opened by BeginUpdateShapeFile in FinalizeDocument.
            model.EndUpdateShapeFile();
        }

        /// <summary>
        /// Walks from the root dictionary to a sub-dictionary under a fixed lookup key, then to the
        /// entry named by the argument. A missing level at any point returns null.
        /// </summary>
        private DxfHandledObject GetDictionaryObject(string dictObjectType)
        {
            DxfDictionary dictionaryRoot = model.DictionaryRoot;
            if (dictionaryRoot is not null)
            {
                var subdictEntry = dictionaryRoot.Entries.GetFirst(StringLookup.GetString(72817));
                if (subdictEntry is not null)
                {
                    // The explicit cast requires the sub-dictionary entry to hold a DxfDictionary.
                    DxfDictionary subdict = (DxfDictionary)subdictEntry.Value;
                    if (subdict is not null)
                    {
                        IDictionaryEntry entry = subdict.Entries.GetFirst(dictObjectType);
                        if (entry is not null)
                        {
                            return entry.Value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works only on the layouts collected in the reader's Layouts list, not on those taken
        /// from the layout dictionary.
        /// </summary>
        [Obsolete("No longer needed now DxfBlock enforces ownership relation with its entities?")]
        public void ReleaseLayouts()
        {
            foreach (DxfLayout layout in layouts)
            {
                layout.AssociateEntitiesWithLayout();
            }
        }

        /// <summary>
        /// Restores the ACIS data for each handle from the first stream stored under it. A missing
        /// object gives a warning. Data that fails to restore gives an error and unregisters the
        /// object, so later lookups by handle or instance miss it. The storage is then cleared, so
        /// a second call does nothing.
        /// </summary>
        private void ResolveGeometry()
        {
            if (acdsData != null)
            {
                var acisBinaries = acdsData.GetOrAddBucket(DataStorageKey.Acis);
                foreach (KeyValuePair<ulong, List<Stream>> acisBinary in acisBinaries)
                {
                    ulong handle = acisBinary.Key;
                    Stream acisBytes = acisBinary.Value[0];
                    var geometry = GetHandledObject<DxfModelerGeometry>(handle);
                    if (geometry == null)
                    {
                        DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Warning,
                                                            "ACIS data object not found: {0}", handle);
                        message.Parameters.Add("entity_handle", handle);
                        Messages.Add(message);
                    }
                    else if (!geometry.RestoreAcisTextBuffer(acisBytes))
                    {
                        DxfMessage message = new DxfMessage(DxfStatus.InvalidAcisData, Severity.Error);
                        message.Parameters.Add("entity_handle", handle);
                        message.Parameters.Add("entity", geometry);
                        messages.Add(message);
                        UnregisterObject(geometry);
                    }
                }
                acdsData = null;
            }
        }

        /// <summary>
        /// Post-increment, so the first call returns 0, then 1, 2 and so on.
        /// </summary>
        public int NextIdentifier()
        {
            return synteticHandleCount++;
        }

        /// <summary>
        /// A null collection is ignored; otherwise builders resolve in enumeration order against
        /// this reader.
        /// </summary>
        public void ResolveAll(System.Collections.Generic.ICollection<BuilderBase> builders)
        {
            if (builders != null)
            {
                foreach (BuilderBase builder in builders)
                {
                    builder.ResolveReferences(this);
                }
            }
        }

        /// <summary>
        /// Replaces each NaN coordinate with 0 and adds one warning per replaced coordinate, so
        /// (NaN, 5) becomes (0, 5) with one message. Infinities are not NaN and pass unchanged. The
        /// returned point carries the replacements.
        /// </summary>
        public Point2D SanitizePoint(DxfEntity entity, Point2D point)
        {
            if(Double.IsNaN(point.X))
            {
                AddMessageForInvalidDouble(entity, point.X);
                point.X = 0;
            }
            if (Double.IsNaN(point.Y))
            {
                AddMessageForInvalidDouble(entity, point.Y);
                point.Y = 0;
            }
            return point;
        }

        /// <summary>
        /// Same rule for a single value: NaN becomes 0 with one warning; other values are returned
        /// as given.
        /// </summary>
        public double SanitizeDouble(DxfEntity entity, double value)
        {
            if (Double.IsNaN(value))
            {
                AddMessageForInvalidDouble(entity, value);
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// The message names the entity and records the rejected value as a parameter.
        /// </summary>
        private void AddMessageForInvalidDouble(DxfEntity entity, double value)
        {
            DxfMessage message = new DxfMessage(DxfStatus.InvalidDoubleSubstitutedWithZero, Severity.Warning,
                "invalid double value, substituted with 0", entity);
            message.Parameters.Add("invalid_value", value);
            messages.Add(message);
        }

        /// <summary>
        /// Lets the model settle the block's end entity. When that yields a different block object,
        /// the handle map entry is pointed at the returned block.
        /// </summary>
        internal void ReconcileBlock(DxfBlock block)
        {
            DxfBlock resolvedBlockEndEntity;
            model.InitBlockEndEntity(block, messages, false, out resolvedBlockEndEntity);
            if (resolvedBlockEndEntity != block)
            {
                RemapHandledObject(block, resolvedBlockEndEntity);
            }
        }

        /// <summary>
        /// Only the handle map entry is updated, and only when the old object has a nonzero,
        /// registered handle; the per-instance map and the ordered list keep the old object's
        /// entry.
        /// </summary>
        internal void RemapHandledObject(DxfHandledObject oldObject, DxfHandledObject newObject)
        {
            ObjectBuilder2 builder;
            if (oldObject.Handle != 0 && handledObjectBuilders.TryGetValue(oldObject.Handle, out builder))
            {
                builder.HandledObject = newObject;
            }
        }
    }
}
