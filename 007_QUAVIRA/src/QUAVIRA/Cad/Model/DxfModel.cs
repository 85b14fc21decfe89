using System;
using System.Collections.Generic;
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
			ListenTo( entities_ );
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
			blocks_.Added += ( sender, index, block ) => OnHandledObjectAdded( block );
			anonymousBlocks_.Added += ( sender, index, block ) => OnHandledObjectAdded( block );
			if ( createDefaultObjects )
			{
				CreateDefaultTables();
				InitializeBlocks( false );
				CreateDefaultObjects( false );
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
		/// The entities of model space.
		/// </summary>
		public DxfEntityCollection Entities
		{
			get { return entities_; }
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
			handledObject.Model = this;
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
			entities_.SetOwner( block );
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
