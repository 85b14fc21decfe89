using System;
using System.Collections.Generic;
using System.Drawing;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A drawing: its header, tables (layers, line types, text styles, dimension styles, blocks,
	/// ...), entities, layouts, classes and objects. The model gives every object added to one of
	/// its collections a handle, and the entities of <see cref="Entities"/> the model space block
	/// as owner.
	/// </summary>
	public partial class DxfModel
	{
		/// <summary>
		/// The name of the model space block.
		/// </summary>
		public const string ModelSpaceBlockName = "*Model_Space";
		/// <summary>
		/// The name of the first paper space block.
		/// </summary>
		public const string PaperSpaceBlockName = "*Paper_Space";

		private readonly DxfHeader header_;
		private readonly Dictionary<ulong, DxfHandledObject> handledObjects_ = new Dictionary<ulong, DxfHandledObject>();
		private readonly DxfEntityCollection entities_;
		private DxfEntityCollection listenedEntities_;
		private readonly DxfBlockCollection blocks_ = new DxfBlockCollection();
		private readonly DxfAnonymousBlockCollection anonymousBlocks_ = new DxfAnonymousBlockCollection();
		private readonly TableRecordCollection<DxfLayer> layers_ = new TableRecordCollection<DxfLayer>();
		private readonly TableRecordCollection<DxfLineType> lineTypes_ = new TableRecordCollection<DxfLineType>();
		private readonly TableRecordCollection<DxfTextStyle> textStyles_ = new TableRecordCollection<DxfTextStyle>();
		private readonly TableRecordCollection<DxfDimensionStyle> dimensionStyles_ = new TableRecordCollection<DxfDimensionStyle>();
		private readonly TableRecordCollection<DxfUcs> ucsCollection_ = new TableRecordCollection<DxfUcs>();
		private readonly TableRecordCollection<DxfVPort> vports_ = new TableRecordCollection<DxfVPort>();
		private readonly DxfViewCollection views_ = new DxfViewCollection();
		private readonly DxfAppIdCollection appIds_ = new DxfAppIdCollection();
		private readonly DxfClassCollection classes_ = new DxfClassCollection();
		private readonly LayoutCollection layouts_ = new LayoutCollection();
		private readonly DxfColorCollection colors_ = new DxfColorCollection();
		private DxfLayer zeroLayer_;
		private DxfLineType byLayerLineType_;
		private DxfLineType byBlockLineType_;
		private DxfLineType continuousLineType_;
		private DxfTextStyle defaultTextStyle_;
		private DxfDimensionStyle defaultDimensionStyle_;
		private DxfDimensionStyle currentDimensionStyle_;
		private DxfBlock modelSpaceBlock_;
		private DxfBlock paperSpaceBlock_;
		private DxfLayout modelLayout_;
		private DxfLayout activeLayout_;
		private string filename_;
		private readonly ViewportHeaderCollection viewportEntityHeaders_ = new ViewportHeaderCollection();
		private readonly DxfTableStyleCollection tableStyles_ = new DxfTableStyleCollection();
		private readonly MLineStyleCollection mlineStyles_ = new MLineStyleCollection();
		private readonly DxfHandledObjectCollection<DxfImageDef> images_ = new DxfHandledObjectCollection<DxfImageDef>();
		private readonly List<DxfHandledObject> unhandledObjects_ = new List<DxfHandledObject>();
		private int resolveDepth_;
		private uint blockHash_;
		private uint oleItemCounter_;

		/// <summary>
		/// A new drawing, as a new drawing holds it: layer "0", the line types ByBlock, ByLayer
		/// and Continuous, the text style and dimension style "Standard", the model and paper
		/// space blocks and their layouts.
		/// </summary>
		public DxfModel()
			: this( DxfVersion.Dxf15, true )
		{
		}

		/// <summary>
		/// A drawing of the given version; with <paramref name="createDefaultObjects"/> false it
		/// is empty, for a reader to fill.
		/// </summary>
		public DxfModel( DxfVersion version, bool createDefaultObjects )
		{
			header_ = new DxfHeader( this );
			header_.AcadVersion = version;
			entities_ = new DxfEntityCollection();
			ListenToEntities( entities_ );
			ListenTo( layers_ );
			ListenTo( lineTypes_ );
			ListenTo( textStyles_ );
			ListenTo( dimensionStyles_ );
			ListenTo( ucsCollection_ );
			ListenTo( vports_ );
			ListenTo( views_ );
			ListenTo( appIds_ );
			ListenTo( layouts_ );
			colors_.Added += ( sender, index, color ) => OnHandledObjectAdded( color );
			ListenTo( viewportEntityHeaders_ );
			ListenTo( tableStyles_ );
			mlineStyles_.Added += ( sender, index, style ) => OnHandledObjectAdded( style );
			images_.Added += ( sender, index, image ) => OnHandledObjectAdded( image );
			blocks_.Added += ( sender, index, block ) => OnHandledObjectAdded( block );
			anonymousBlocks_.Added += ( sender, index, block ) => OnHandledObjectAdded( block );
			if ( createDefaultObjects )
			{
				CreateDefaultTables();
				InitializeBlocks( false );
				CreateDefaultObjects( false );
				UpdateObjectReferences();
			}
		}

		/// <summary>
		/// The header variables.
		/// </summary>
		public DxfHeader Header
		{
			get { return header_; }
		}

		/// <summary>
		/// The entities of model space: those of the model space block (before a read model has
		/// its blocks, a list whose entities go to the block when it is made).
		/// </summary>
		public DxfEntityCollection Entities
		{
			get { return modelSpaceBlock_ == null ? entities_ : modelSpaceBlock_.Entities; }
		}

		/// <summary>
		/// The named blocks.
		/// </summary>
		public DxfBlockCollection Blocks
		{
			get { return blocks_; }
		}

		/// <summary>
		/// The anonymous blocks, whose names start with '*', among them the model and paper space
		/// blocks.
		/// </summary>
		public DxfAnonymousBlockCollection AnonymousBlocks
		{
			get { return anonymousBlocks_; }
		}

		/// <summary>
		/// The layers.
		/// </summary>
		public TableRecordCollection<DxfLayer> Layers
		{
			get { return layers_; }
		}

		/// <summary>
		/// The line types.
		/// </summary>
		public TableRecordCollection<DxfLineType> LineTypes
		{
			get { return lineTypes_; }
		}

		/// <summary>
		/// The text styles.
		/// </summary>
		public TableRecordCollection<DxfTextStyle> TextStyles
		{
			get { return textStyles_; }
		}

		/// <summary>
		/// The dimension styles.
		/// </summary>
		public TableRecordCollection<DxfDimensionStyle> DimensionStyles
		{
			get { return dimensionStyles_; }
		}

		/// <summary>
		/// The user coordinate systems.
		/// </summary>
		public TableRecordCollection<DxfUcs> UcsCollection
		{
			get { return ucsCollection_; }
		}

		/// <summary>
		/// The viewport configurations.
		/// </summary>
		public TableRecordCollection<DxfVPort> VPorts
		{
			get { return vports_; }
		}

		/// <summary>
		/// The named views.
		/// </summary>
		public DxfViewCollection Views
		{
			get { return views_; }
		}

		/// <summary>
		/// The registered application names.
		/// </summary>
		public DxfAppIdCollection AppIds
		{
			get { return appIds_; }
		}

		/// <summary>
		/// The class list.
		/// </summary>
		public DxfClassCollection Classes
		{
			get { return classes_; }
		}

		/// <summary>
		/// The layouts, by name.
		/// </summary>
		public LayoutCollection Layouts
		{
			get { return layouts_; }
		}

		/// <summary>
		/// The colour book colours the entities use.
		/// </summary>
		public DxfColorCollection Colors
		{
			get { return colors_; }
		}

		/// <summary>
		/// Layer "0".
		/// </summary>
		public DxfLayer ZeroLayer
		{
			get { return zeroLayer_; }
		}

		/// <summary>
		/// The line type "ByLayer".
		/// </summary>
		public DxfLineType ByLayerLineType
		{
			get { return byLayerLineType_; }
		}

		/// <summary>
		/// The line type "ByBlock".
		/// </summary>
		public DxfLineType ByBlockLineType
		{
			get { return byBlockLineType_; }
		}

		/// <summary>
		/// The line type "Continuous".
		/// </summary>
		public DxfLineType ContinuousLineType
		{
			get { return continuousLineType_; }
		}

		/// <summary>
		/// The text style "Standard".
		/// </summary>
		public DxfTextStyle DefaultTextStyle
		{
			get { return defaultTextStyle_; }
		}

		/// <summary>
		/// The dimension style "Standard".
		/// </summary>
		public DxfDimensionStyle DefaultDimensionStyle
		{
			get { return defaultDimensionStyle_; }
		}

		/// <summary>
		/// The dimension style new dimensions get.
		/// </summary>
		public DxfDimensionStyle CurrentDimensionStyle
		{
			get { return currentDimensionStyle_ ?? defaultDimensionStyle_; }
			set { currentDimensionStyle_ = value; }
		}

		/// <summary>
		/// The model space block.
		/// </summary>
		public DxfBlock ModelSpaceBlock
		{
			get { return modelSpaceBlock_; }
		}

		/// <summary>
		/// The first paper space block.
		/// </summary>
		public DxfBlock PaperSpaceBlock
		{
			get { return paperSpaceBlock_; }
		}

		/// <summary>
		/// The layout of model space.
		/// </summary>
		public DxfLayout ModelLayout
		{
			get { return modelLayout_; }
		}

		/// <summary>
		/// The layout shown, the model layout by default.
		/// </summary>
		public DxfLayout ActiveLayout
		{
			get { return activeLayout_ ?? modelLayout_; }
			set { activeLayout_ = value; }
		}

		/// <summary>
		/// The file the drawing was read from, or null.
		/// </summary>
		public string Filename
		{
			get { return filename_; }
			set { filename_ = value; }
		}

		/// <summary>
		/// The SHX file <paramref name="fileName"/> (".shx" added when it has no extension), looked
		/// for as given, beside the drawing and in the current directory, and read once per model;
		/// null when it is not found or cannot be read. Each search is added to
		/// <paramref name="searchResults"/> when that is not null.
		/// </summary>
		public ShxFile GetShxFile( string fileName, IList<QUAVIRA.Drawing.FontSearchResult> searchResults )
		{
			if ( string.IsNullOrEmpty( fileName ) )
				return null;
			if ( !System.IO.Path.HasExtension( fileName ) )
				fileName += ".shx";
			ShxFile shxFile;
			if ( shxFiles_.TryGetValue( fileName, out shxFile ) )
				return shxFile;
			List<string> candidates = new List<string> { fileName };
			if ( !System.IO.Path.IsPathRooted( fileName ) && !string.IsNullOrEmpty( filename_ ) )
				candidates.Add( System.IO.Path.Combine( System.IO.Path.GetDirectoryName( System.IO.Path.GetFullPath( filename_ ) ), fileName ) );
			candidates.Add( System.IO.Path.Combine( Environment.CurrentDirectory, System.IO.Path.GetFileName( fileName ) ) );
			foreach ( string candidate in candidates )
			{
				if ( !System.IO.File.Exists( candidate ) )
					continue;
				try
				{
					shxFile = ShxFile.Load( candidate, QUAVIRA.Text.Encodings.GetEncoding( 1252 ) );
					searchResults?.Add( new QUAVIRA.Cad.Drawing.ShxFontSearchResult( fileName, null, candidate, true ) );
					break;
				}
				catch ( Exception e )
				{
					searchResults?.Add( new QUAVIRA.Cad.Drawing.ShxFontSearchResult( fileName, null, e ) );
				}
			}
			if ( shxFile == null )
				searchResults?.Add( new QUAVIRA.Cad.Drawing.ShxFontSearchResult( fileName, null, false ) );
			shxFiles_[fileName] = shxFile;
			return shxFile;
		}

		private readonly Dictionary<string, ShxFile> shxFiles_ = new Dictionary<string, ShxFile>( StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// The object with the handle, or null.
		/// </summary>
		public DxfHandledObject GetObjectByHandle( ulong handle )
		{
			DxfHandledObject handledObject;
			handledObjects_.TryGetValue( handle, out handledObject );
			return handledObject;
		}

		/// <summary>
		/// Gives the object the next free handle when it has none, and registers it under its
		/// handle.
		/// </summary>
		public void AssignHandle( DxfHandledObject handledObject )
		{
			handledObject.Model = this;
			if ( handledObject.Handle == 0 && resolveDepth_ > 0 )
			{
				// While a drawing is read, objects get the handles of the file; one that has none
				// yet is given a new handle when the reading ends.
				unhandledObjects_.Add( handledObject );
				return;
			}
			if ( handledObject.Handle == 0 )
			{
				handledObject.SetHandle( header_.HandleSeed );
				header_.HandleSeed = header_.HandleSeed + 1;
			}
			else if ( handledObject.Handle >= header_.HandleSeed )
			{
				header_.HandleSeed = handledObject.Handle + 1;
			}
			handledObjects_[handledObject.Handle] = handledObject;
		}

		/// <summary>
		/// Creates the model space and paper space blocks, and the model layout, where they are
		/// missing (or all of them, with <paramref name="replaceExisting"/>).
		/// </summary>
		public void InitializeBlocks( bool replaceExisting )
		{
			DxfBlock block;
			if ( replaceExisting || !anonymousBlocks_.TryGetValue( ModelSpaceBlockName, out block ) )
			{
				block = new DxfBlock( ModelSpaceBlockName );
				anonymousBlocks_.Add( block );
			}
			modelSpaceBlock_ = block;
			if ( entities_.Count > 0 )
			{
				block.Entities.AddRange( entities_.ToArray() );
				entities_.Clear();
			}
			ListenToEntities( block.Entities );
			if ( replaceExisting || !anonymousBlocks_.TryGetValue( PaperSpaceBlockName, out block ) )
			{
				block = new DxfBlock( PaperSpaceBlockName );
				anonymousBlocks_.Add( block );
			}
			paperSpaceBlock_ = block;
		}

		/// <summary>
		/// Creates the layouts of the model and paper space blocks where they are missing (or
		/// both, with <paramref name="replaceExisting"/>).
		/// </summary>
		public void CreateDefaultObjects( bool replaceExisting )
		{
			DxfLayout layout;
			if ( replaceExisting || !layouts_.TryGetValue( "Model", out layout ) )
			{
				layout = new DxfLayout( "Model" );
				layout.OwnerBlock = modelSpaceBlock_;
				layouts_.Add( layout );
			}
			modelLayout_ = layout;
			if ( replaceExisting || !layouts_.TryGetValue( "Layout1", out layout ) )
			{
				layout = new DxfLayout( "Layout1" );
				layout.OwnerBlock = paperSpaceBlock_;
				layouts_.Add( layout );
			}
		}

		/// <summary>
		/// The block of the paper space layout that is shown in the drawing's own window; the
		/// block named "*Paper_Space".
		/// </summary>
		public DxfBlock ActivePaperSpaceBlock
		{
			get { return paperSpaceBlock_; }
		}

		/// <summary>
		/// The layout of <see cref="ActivePaperSpaceBlock"/>.
		/// </summary>
		public DxfLayout PaperSpaceLayout
		{
			get
			{
				foreach ( DxfLayout layout in layouts_ )
				{
					if ( layout.OwnerBlock == paperSpaceBlock_ )
					{
						return layout;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The layout shown.
		/// </summary>
		public DxfLayout GetActiveLayout()
		{
			return ActiveLayout;
		}

		/// <summary>
		/// False while the model is only kept, not shown or edited: the layouts and viewports are
		/// then not brought up to date after reading.
		/// </summary>
		public bool Active { get; set; } = true;

		/// <summary>
		/// The root dictionary of the named objects.
		/// </summary>
		public DxfDictionary DictionaryRoot { get; set; }

		/// <summary>
		/// The dictionary of the layouts (ACAD_LAYOUT), or null.
		/// </summary>
		public DxfDictionary LayoutDictionary => GetRootDictionary( "ACAD_LAYOUT" );

		/// <summary>
		/// The dictionary of the groups (ACAD_GROUP), or null.
		/// </summary>
		public DxfDictionary GroupDictionary => GetRootDictionary( "ACAD_GROUP" );

		/// <summary>
		/// The dictionary of the colour book colours (ACAD_COLOR), or null.
		/// </summary>
		public DxfDictionary ColorDictionary => GetRootDictionary( "ACAD_COLOR" );

		/// <summary>
		/// The dictionary of the materials (ACAD_MATERIAL), or null.
		/// </summary>
		public DxfDictionary MaterialDictionary => GetRootDictionary( "ACAD_MATERIAL" );

		/// <summary>
		/// The dictionary of the multiline styles (ACAD_MLINESTYLE), or null.
		/// </summary>
		public DxfDictionary MultilineStyleDictionary => GetRootDictionary( "ACAD_MLINESTYLE" );

		/// <summary>
		/// The dictionary of the plot settings (ACAD_PLOTSETTINGS), or null.
		/// </summary>
		public DxfDictionary PlotSettingsDictionary => GetRootDictionary( "ACAD_PLOTSETTINGS" );

		/// <summary>
		/// The dictionary of the plot style names (ACAD_PLOTSTYLENAME), or null.
		/// </summary>
		public DxfDictionary PlotStyleDictionary => GetRootDictionary( "ACAD_PLOTSTYLENAME" );

		/// <summary>
		/// The dictionary of the visual styles (ACAD_VISUALSTYLE), or null.
		/// </summary>
		public DxfDictionary VisualStyleDictionary => GetRootDictionary( "ACAD_VISUALSTYLE" );

		private DxfDictionary GetRootDictionary( string name )
		{
			return DictionaryRoot == null ? null : DictionaryRoot.GetValueByName( name ) as DxfDictionary;
		}

		/// <summary>
		/// The table styles.
		/// </summary>
		public DxfTableStyleCollection TableStyles
		{
			get { return tableStyles_; }
		}

		/// <summary>
		/// The multiline styles.
		/// </summary>
		public MLineStyleCollection MLineStyles
		{
			get { return mlineStyles_; }
		}

		/// <summary>
		/// The multiline style "Standard", or null.
		/// </summary>
		public DxfMLineStyle DefaultMLineStyle
		{
			get { return mlineStyles_.Find( "Standard" ); }
		}

		/// <summary>
		/// The raster image definitions.
		/// </summary>
		public DxfHandledObjectCollection<DxfImageDef> Images
		{
			get { return images_; }
		}

		/// <summary>
		/// The fields of the drawing, or null.
		/// </summary>
		public DxfFieldList FieldList { get; set; }

		/// <summary>
		/// The placeholder object the "Normal" plot style name points at, or null.
		/// </summary>
		public DxfPlaceHolder PlaceHolder { get; set; }

		/// <summary>
		/// The preview image of the drawing, or null.
		/// </summary>
		public Image Preview { get; set; }

		/// <summary>
		/// The security (encryption and signature) flags of the file.
		/// </summary>
		public SecurityFlags SecurityFlags { get; set; }

		/// <summary>
		/// How often the drawing has been saved.
		/// </summary>
		public int NumberOfSaves { get; set; }

		/// <summary>
		/// The headers of the viewport entities, which mirror the viewports of the active layout.
		/// </summary>
		internal ViewportHeaderCollection ViewportEntityHeaders
		{
			get { return viewportEntityHeaders_; }
		}

		/// <summary>
		/// The DWG writer's name for <see cref="ViewportEntityHeaders"/>.
		/// </summary>
		internal ViewportHeaderCollection VportEntityHeaders
		{
			get { return viewportEntityHeaders_; }
		}

		/// <summary>
		/// The application id "ACAD", under which dimension style overrides (DSTYLE) are kept in
		/// extended data; added when missing.
		/// </summary>
		public DxfAppId DstyleAppId
		{
			get
			{
				DxfAppId appId;
				if ( !appIds_.TryGetValue( "ACAD", out appId ) )
				{
					appId = new DxfAppId( "ACAD" );
					appIds_.Add( appId );
				}
				return appId;
			}
		}

		/// <summary>
		/// The dimension readers' name for <see cref="DstyleAppId"/>.
		/// </summary>
		public DxfAppId Ac1021ExtendedDataAppName => DstyleAppId;

		/// <summary>
		/// The layer an entity is drawn and written on: its own, else layer "0".
		/// </summary>
		public DxfLayer GetLayer( DxfEntity entity )
		{
			return entity.Layer ?? zeroLayer_;
		}

		/// <summary>
		/// The named or anonymous block with the name, or null.
		/// </summary>
		public DxfBlock GetBlockWithName( string name )
		{
			DxfBlock block;
			if ( name == null || ( !blocks_.TryGetValue( name, out block ) && !anonymousBlocks_.TryGetValue( name, out block ) ) )
			{
				return null;
			}
			return block;
		}

		/// <summary>
		/// The layer with the name, or null.
		/// </summary>
		public DxfLayer GetLayerWithName( string name ) => GetRecord( layers_, name );

		/// <summary>
		/// The line type with the name, or null.
		/// </summary>
		public DxfLineType GetLineTypeWithName( string name ) => GetRecord( lineTypes_, name );

		/// <summary>
		/// The text style with the name, or null.
		/// </summary>
		public DxfTextStyle GetTextStyleWithName( string name ) => GetRecord( textStyles_, name );

		/// <summary>
		/// The dimension style with the name, or null.
		/// </summary>
		public DxfDimensionStyle GetDimensionStyleWithName( string name ) => GetRecord( dimensionStyles_, name );

		/// <summary>
		/// The UCS with the name, or null.
		/// </summary>
		public DxfUcs GetUcsWithName( string name ) => GetRecord( ucsCollection_, name );

		/// <summary>
		/// The view with the name, or null.
		/// </summary>
		public DxfView GetViewWithName( string name )
		{
			DxfView view;
			return name != null && views_.TryGetValue( name, out view ) ? view : null;
		}

		private static T GetRecord<T>( TableRecordCollection<T> table, string name ) where T : DxfTableRecord
		{
			T record;
			return name != null && table.TryGetValue( name, out record ) ? record : null;
		}

		/// <summary>
		/// A number for the name of a new anonymous block; each call gives the next.
		/// </summary>
		public uint NextBlockHash()
		{
			return ++blockHash_;
		}

		/// <summary>
		/// Keeps the counter of OLE items past the id of an OLE item that was read.
		/// </summary>
		public void UpdateOleItemCounter( uint itemId )
		{
			if ( itemId >= oleItemCounter_ )
			{
				oleItemCounter_ = itemId + 1;
			}
		}

		/// <summary>
		/// Marks the model as changed, or as unchanged after it was read.
		/// </summary>
		public void SetTainted( bool tainted )
		{
			Tainted = tainted;
		}

		/// <summary>
		/// Marks the elevations of the model as changed, so that they are written again.
		/// </summary>
		public void SetTaintedElevation( bool tainted )
		{
			TaintedElevation = tainted;
		}

		/// <summary>
		/// Marks the transformations of the model as changed, so that they are written again.
		/// </summary>
		public void SetTaintedTransform( bool tainted )
		{
			TaintedTransform = tainted;
		}

		/// <summary>
		/// True when the model changed since it was read.
		/// </summary>
		public bool Tainted { get; private set; } = true;

		/// <summary>
		/// True when the elevations changed since the model was read.
		/// </summary>
		public bool TaintedElevation { get; private set; }

		/// <summary>
		/// True when the transformations changed since the model was read.
		/// </summary>
		public bool TaintedTransform { get; private set; }

		/// <summary>
		/// Starts reading into the model: objects keep the handles of the file, and those that
		/// have none yet get theirs at <see cref="EndResolve"/>.
		/// </summary>
		public void BeginResolve()
		{
			resolveDepth_++;
		}

		/// <summary>
		/// Ends reading into the model: the objects added while reading are registered under their
		/// handles, and those still without one get a new handle.
		/// </summary>
		public void EndResolve()
		{
			if ( resolveDepth_ > 0 && --resolveDepth_ == 0 )
			{
				foreach ( DxfHandledObject handledObject in unhandledObjects_ )
				{
					if ( handledObject.Handle != 0 && handledObject.Handle >= header_.HandleSeed )
					{
						header_.HandleSeed = handledObject.Handle + 1;
					}
				}
				foreach ( DxfHandledObject handledObject in unhandledObjects_ )
				{
					AssignHandle( handledObject );
				}
				unhandledObjects_.Clear();
			}
		}

		/// <summary>
		/// Starts the update of the header's references after reading.
		/// </summary>
		public void BeginUpdateShapeFile( bool update )
		{
			updatingShapeFiles_ = update;
		}

		/// <summary>
		/// Ends the update of the header's references: the header's current layer, line type,
		/// text style and dimension style are set to the defaults where the file named none.
		/// </summary>
		public void EndUpdateShapeFile()
		{
			if ( updatingShapeFiles_ )
			{
				UpdateObjectReferences();
				updatingShapeFiles_ = false;
			}
		}

		private bool updatingShapeFiles_;

		/// <summary>
		/// Sets the line type of the dimension lines ($DIMLTYPE).
		/// </summary>
		public void SetPrimaryLineType( DxfLineType lineType )
		{
			header_.DimensionStyleOverrides.DimensionLineLineType = lineType;
		}

		/// <summary>
		/// Sets the line type of the first extension lines ($DIMLTEX1).
		/// </summary>
		public void SetSecondaryLineType( DxfLineType lineType )
		{
			header_.DimensionStyleOverrides.FirstExtensionLineLineType = lineType;
		}

		/// <summary>
		/// Sets the line type of the second extension lines ($DIMLTEX2).
		/// </summary>
		public void SetTertiaryLineType( DxfLineType lineType )
		{
			header_.DimensionStyleOverrides.SecondExtensionLineLineType = lineType;
		}

		/// <summary>
		/// Points the model's default records at the tables' records of their names (after a
		/// read), adding the ones that are missing.
		/// </summary>
		public void UpdateTableReferences()
		{
			byBlockLineType_ = GetOrAdd( lineTypes_, "ByBlock", name => new DxfLineType( name ) );
			byLayerLineType_ = GetOrAdd( lineTypes_, "ByLayer", name => new DxfLineType( name ) );
			continuousLineType_ = GetOrAdd( lineTypes_, "Continuous", name => new DxfLineType( name ) );
			zeroLayer_ = GetOrAdd( layers_, "0", name => new DxfLayer( name ) { LineType = continuousLineType_ } );
			defaultTextStyle_ = GetOrAdd( textStyles_, "Standard", name => new DxfTextStyle( name, "txt" ) );
			defaultDimensionStyle_ = GetOrAdd( dimensionStyles_, "Standard", name => new DxfDimensionStyle( this ) { Name = name } );
		}

		private static T GetOrAdd<T>( TableRecordCollection<T> table, string name, Func<string, T> create ) where T : DxfTableRecord
		{
			T record;
			if ( !table.TryGetValue( name, out record ) )
			{
				record = create( name );
				table.Add( record );
			}
			return record;
		}

		/// <summary>
		/// Gives the header's current layer, line type, text style and dimension style the
		/// model's defaults where they are unset.
		/// </summary>
		public void UpdateObjectReferences()
		{
			header_.CurrentLayer = header_.CurrentLayer ?? zeroLayer_;
			header_.CurrentEntityLineType = header_.CurrentEntityLineType ?? byLayerLineType_;
			header_.CurrentTextStyle = header_.CurrentTextStyle ?? defaultTextStyle_;
			header_.DimensionStyle = header_.DimensionStyle ?? CurrentDimensionStyle;
		}

		/// <summary>
		/// Picks the model and active layouts after reading: the model layout is the one of the
		/// model space block; the active one is the model layout when model space is shown
		/// ($TILEMODE), else the layout of the active paper space block.
		/// </summary>
		public void ActivateLayouts()
		{
			foreach ( DxfLayout layout in layouts_ )
			{
				if ( layout.OwnerBlock == modelSpaceBlock_ )
				{
					modelLayout_ = layout;
				}
			}
			activeLayout_ = header_.ShowModelSpace ? modelLayout_ : PaperSpaceLayout ?? modelLayout_;
		}

		/// <summary>
		/// Brings the viewport entity headers in line with the viewports of the active layout.
		/// </summary>
		public void UpdateActiveViewport()
		{
			viewportEntityHeaders_.UpdateFromLayout( this );
		}

		/// <summary>
		/// Marks the entities of a paper space block as lying in paper space.
		/// </summary>
		public void AssignPaperSpaceEntities( IEnumerable<DxfEntity> entities )
		{
			foreach ( DxfEntity entity in entities )
			{
				entity.PaperSpace = true;
			}
		}

		/// <summary>
		/// Adds a block to the named or anonymous blocks. When a block of that name is there
		/// already, it stays and is given out as <paramref name="resultBlock"/> (with a message),
		/// unless <paramref name="replaceExisting"/> is set.
		/// </summary>
		public void InitBlockEndEntity( DxfBlock block, IList<DxfMessage> messages, bool replaceExisting, out DxfBlock resultBlock )
		{
			bool anonymous = block.Name != null && block.Name.StartsWith( "*" );
			DxfBlock existing = GetBlockWithName( block.Name );
			if ( existing != null && existing != block && !replaceExisting )
			{
				if ( messages != null )
				{
					messages.Add( new DxfMessage( DxfStatus.SkippedDuplicateTableRecord, Severity.Warning, "Block", block.Name ) );
				}
				resultBlock = existing;
				return;
			}
			if ( existing != null && existing != block )
			{
				if ( anonymous )
				{
					anonymousBlocks_.Remove( existing );
				}
				else
				{
					blocks_.Remove( existing );
				}
			}
			if ( existing != block )
			{
				if ( anonymous )
				{
					anonymousBlocks_.Add( block );
				}
				else
				{
					blocks_.Add( block );
				}
			}
			resultBlock = block;
		}

		/// <summary>
		/// Mends what a read drawing lacks: entities without a layer get layer "0", each with a
		/// message.
		/// </summary>
		public void Repair( IList<DxfMessage> messages )
		{
			foreach ( DxfEntity entity in Entities )
			{
				if ( entity.Layer == null )
				{
					entity.Layer = zeroLayer_;
					messages.Add( new DxfMessage( DxfStatus.InvalidValue, Severity.Warning, "Layer", entity.Handle ) );
				}
			}
		}

		/// <summary>
		/// Adds the layer "0", the line types ByBlock, ByLayer and Continuous, and the text style
		/// and dimension style "Standard".
		/// </summary>
		private void CreateDefaultTables()
		{
			byBlockLineType_ = new DxfLineType( "ByBlock" );
			lineTypes_.Add( byBlockLineType_ );
			byLayerLineType_ = new DxfLineType( "ByLayer" );
			lineTypes_.Add( byLayerLineType_ );
			continuousLineType_ = new DxfLineType( "Continuous" );
			lineTypes_.Add( continuousLineType_ );
			zeroLayer_ = new DxfLayer( "0" );
			zeroLayer_.LineType = continuousLineType_;
			layers_.Add( zeroLayer_ );
			defaultTextStyle_ = new DxfTextStyle( "Standard", "txt" );
			textStyles_.Add( defaultTextStyle_ );
			defaultDimensionStyle_ = new DxfDimensionStyle( this );
			defaultDimensionStyle_.Name = "Standard";
			dimensionStyles_.Add( defaultDimensionStyle_ );
		}

		/// <summary>
		/// Gives the entities added to model space their handles; only the model space list is
		/// listened to.
		/// </summary>
		private void ListenToEntities( DxfEntityCollection entities )
		{
			if ( listenedEntities_ != entities )
			{
				if ( listenedEntities_ != null )
				{
					listenedEntities_.Added -= OnEntityAdded;
				}
				entities.Added += OnEntityAdded;
				listenedEntities_ = entities;
			}
		}

		private void OnEntityAdded( object sender, int index, DxfEntity entity )
		{
			OnHandledObjectAdded( entity );
		}

		private void ListenTo<T>( ActiveDxfHandledObjectCollection<T> collection ) where T : DxfHandledObject
		{
			collection.Added += ( sender, index, item ) => OnHandledObjectAdded( item );
			collection.Set += ( sender, index, oldItem, newItem ) => OnHandledObjectAdded( newItem );
		}

		private void ListenTo<TKey, T>( ActiveKeyedDxfHandledObjectCollection<TKey, T> collection ) where T : DxfHandledObject
		{
			collection.Added += ( sender, index, item ) => OnHandledObjectAdded( item );
			collection.Set += ( sender, index, oldItem, newItem ) => OnHandledObjectAdded( newItem );
		}

		private void OnHandledObjectAdded( DxfHandledObject handledObject )
		{
			if ( handledObject != null )
			{
				AssignHandle( handledObject );
			}
		}

		/// <summary>
		/// A symbol table: its records by name, ignoring case.
		/// </summary>
		public class TableRecordCollection<T> : ActiveKeyedDxfHandledObjectCollection<string, T> where T : DxfTableRecord
		{
			/// <summary>
			/// The name of the record type, for messages.
			/// </summary>
			public string TypeName
			{
				get { return typeof( T ).Name; }
			}

			public TableRecordCollection()
				: base( new CaseInsensitiveStringComparer() )
			{
			}

			protected override string GetKeyForItem( T item )
			{
				return item.Name;
			}
		}

		/// <summary>
		/// The multiline styles; they are found by name.
		/// </summary>
		public class MLineStyleCollection : DxfHandledObjectCollection<DxfMLineStyle>
		{
			/// <summary>
			/// The style with the name, ignoring case, or null.
			/// </summary>
			public DxfMLineStyle Find( string name )
			{
				foreach ( DxfMLineStyle style in this )
				{
					if ( string.Equals( style.Name, name, StringComparison.OrdinalIgnoreCase ) )
					{
						return style;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The layouts by name, ignoring case.
		/// </summary>
		public class LayoutCollection : ActiveKeyedDxfHandledObjectCollection<string, DxfLayout>
		{
			public LayoutCollection()
				: base( new CaseInsensitiveStringComparer() )
			{
			}

			protected override string GetKeyForItem( DxfLayout item )
			{
				return item.Name;
			}
		}
	}
}
