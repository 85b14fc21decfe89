using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A block definition: a named collection of entities with a base point, inserted by block
	/// references. The model space and the paper spaces are blocks too.
	/// </summary>
	public class DxfBlock : DxfTableRecord
	{
		/// <summary>
		/// The name of the model space block.
		/// </summary>
		public const string ModelSpaceName = "*Model_Space";
		/// <summary>
		/// The name of the first paper space block; the others add a number to it.
		/// </summary>
		public const string PaperSpaceName = "*Paper_Space";

		private DxfEntityCollection entities_;
		private Point3D basePoint_;
		private BlockFlags flags_;
		private string description_;
		private string externalReference_;
		private bool isExternalReferenceUnloaded_;
		private DrawingUnits blockUnits_;
		private bool entitiesCompleted_;
		private bool explodable_ = true;
		private bool scaleUniformly_;
		private DxfObjectReference blockBeginRef_ = DxfObjectReference.Null;
		private DxfObjectReference blockEndRef_ = DxfObjectReference.Null;
		private DxfObjectReference layoutRef_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes a block without a name, with its block begin and end entities.
		/// </summary>
		public DxfBlock()
			: this( true )
		{
		}

		/// <summary>
		/// Initializes a block without a name; <paramref name="createBeginAndEnd"/> tells whether
		/// its block begin and end entities are made now (a reader sets them later).
		/// </summary>
		public DxfBlock( bool createBeginAndEnd )
		{
			entities_ = new DxfEntityCollection( Reference );
			if ( createBeginAndEnd )
			{
				BlockBegin = new DxfBlockBegin();
				BlockEnd = new DxfBlockEnd();
			}
		}

		/// <summary>
		/// Initializes a block with the specified name.
		/// </summary>
		public DxfBlock( string name )
			: this( true )
		{
			Name = name;
		}

		/// <summary>Gets the entities of the block.</summary>
		public DxfEntityCollection Entities
		{
			get { return entities_; }
		}

		/// <summary>Gets or sets the base point, the point that lands on the insertion point of a reference.</summary>
		public Point3D BasePoint
		{
			get { return basePoint_; }
			set { basePoint_ = value; }
		}

		/// <summary>Gets or sets the block flags.</summary>
		public BlockFlags Flags
		{
			get { return flags_; }
			set { flags_ = value; }
		}

		/// <summary>Gets or sets the description.</summary>
		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}

		/// <summary>Gets or sets the path of the external drawing this block references.</summary>
		public string ExternalReference
		{
			get { return externalReference_; }
			set { externalReference_ = value; }
		}

		/// <summary>Gets or sets the units of the block's entities.</summary>
		public DrawingUnits BlockUnits
		{
			get { return blockUnits_; }
			set { blockUnits_ = value; }
		}

		/// <summary>Gets or sets whether references of this block may be exploded.</summary>
		public bool Explodable
		{
			get { return explodable_; }
			set { explodable_ = value; }
		}

		/// <summary>Gets or sets whether references of this block must scale uniformly.</summary>
		public bool ScaleUniformly
		{
			get { return scaleUniformly_; }
			set { scaleUniformly_ = value; }
		}

		/// <summary>Gets or sets whether this is an anonymous block (its name starts with '*').</summary>
		public bool IsAnonymous
		{
			get { return ( flags_ & BlockFlags.Anonymous ) != 0; }
			set { SetFlag( BlockFlags.Anonymous, value ); }
		}

		/// <summary>Gets or sets whether this block references an external drawing.</summary>
		public bool IsExternalReference
		{
			get { return ( flags_ & BlockFlags.ExternalReference ) != 0; }
			set { SetFlag( BlockFlags.ExternalReference, value ); }
		}

		/// <summary>Gets or sets whether this block is an overlaid external reference.</summary>
		public bool IsXRefOverlay
		{
			get { return ( flags_ & BlockFlags.XRefOverlay ) != 0; }
			set { SetFlag( BlockFlags.XRefOverlay, value ); }
		}

		/// <summary>Gets or sets whether the external drawing of this block is unloaded.</summary>
		public bool IsExternalReferenceUnloaded
		{
			get { return isExternalReferenceUnloaded_; }
			set { isExternalReferenceUnloaded_ = value; }
		}

		/// <summary>Gets whether this is the model space block.</summary>
		public bool IsModelSpaceBlock
		{
			get { return string.Equals( Name, ModelSpaceName, StringComparison.OrdinalIgnoreCase ); }
		}

		/// <summary>Gets whether this is a paper space block.</summary>
		public bool IsPaperSpaceBlock
		{
			get { return Name != null && Name.StartsWith( PaperSpaceName, StringComparison.OrdinalIgnoreCase ); }
		}

		/// <summary>Gets or sets the entity that opens the block in a file.</summary>
		public DxfBlockBegin BlockBegin
		{
			get { return (DxfBlockBegin)blockBeginRef_.Value; }
			set
			{
				blockBeginRef_ = DxfObjectReference.GetReference( value );
				if ( value != null )
					value.Block = this;
			}
		}

		/// <summary>Gets or sets the entity that closes the block in a file.</summary>
		public DxfBlockEnd BlockEnd
		{
			get { return (DxfBlockEnd)blockEndRef_.Value; }
			set
			{
				blockEndRef_ = DxfObjectReference.GetReference( value );
				if ( value != null )
					value.Block = this;
			}
		}

		/// <summary>Gets or sets the layout of a model or paper space block; null for other blocks.</summary>
		public DxfLayout Layout
		{
			get { return (DxfLayout)layoutRef_.Value; }
			set { layoutRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Sets the name as read from a file, or as a name found for a block that had none;
		/// a name starting with '*' marks the block anonymous.
		/// </summary>
		public void SetDefaultName( string name )
		{
			SetName( name );
			IsAnonymous = name != null && name.StartsWith( "*" );
		}

		/// <summary>Sets the base point as read from a file.</summary>
		public void SetBasePoint( Vector3D basePoint )
		{
			basePoint_ = (Point3D)basePoint;
		}

		/// <summary>
		/// Makes <paramref name="entities"/> the entity collection of this block; the model space
		/// block shares the model's entities this way.
		/// </summary>
		public void SetEntities( DxfEntityCollection entities )
		{
			entities_ = entities;
			entitiesCompleted_ = false;
		}

		/// <summary>Removes all entities from the block.</summary>
		public void ClearEntities()
		{
			entities_.Clear();
			entitiesCompleted_ = false;
		}

		/// <summary>
		/// Ends a series of changes to the entities: the block's entities are complete.
		/// </summary>
		public void EndEntityChanges()
		{
			entitiesCompleted_ = true;
		}

		/// <summary>
		/// Gets whether the block's entities are complete: <see cref="EndEntityChanges"/> was
		/// called since they were last set or cleared.
		/// </summary>
		public bool AreEntitiesAndExtentsCalculated
		{
			get { return entitiesCompleted_; }
		}

		/// <summary>Returns whether the block holds attribute definitions.</summary>
		public bool HasAttributeDefinitions()
		{
			return CollectAttributeDefinitions().Count > 0;
		}

		/// <summary>Returns whether the block holds an attribute definition that is not constant.</summary>
		public bool HasNonConstantAttributeDefinitions()
		{
			foreach ( DxfAttributeDefinition definition in CollectAttributeDefinitions() )
			{
				// Bit 2 of the attribute flags (DXF group 70) marks a constant attribute.
				if ( ( (short)definition.AttributeFlags & 2 ) == 0 )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the model space block of <paramref name="model"/>; when it has none and
		/// <paramref name="createIfMissing"/> is set, one is made and added to its anonymous blocks.
		/// </summary>
		public static DxfBlock GetModelSpaceBlock( DxfModel model, bool createIfMissing, bool createBeginAndEnd )
		{
			DxfBlock block;
			if ( !model.AnonymousBlocks.TryGetValue( ModelSpaceName, out block ) && createIfMissing )
			{
				block = new DxfBlock( createBeginAndEnd );
				block.SetDefaultName( ModelSpaceName );
				model.AnonymousBlocks.Add( block );
			}
			return block;
		}

		/// <summary>
		/// Returns the first paper space block of <paramref name="model"/>; when it has none and
		/// <paramref name="createIfMissing"/> is set, one is made and added to its anonymous blocks.
		/// </summary>
		public static DxfBlock GetPaperSpaceBlock( DxfModel model, bool createIfMissing, bool createBeginAndEnd )
		{
			DxfBlock block;
			if ( !model.AnonymousBlocks.TryGetValue( PaperSpaceName, out block ) && createIfMissing )
				block = CreateNewPaperSpaceBlock( model, true, createBeginAndEnd );
			return block;
		}

		/// <summary>
		/// Makes a paper space block with the first free name of "*Paper_Space", "*Paper_Space0",
		/// "*Paper_Space1", ...; <paramref name="addToModel"/> adds it to the anonymous blocks.
		/// </summary>
		public static DxfBlock CreateNewPaperSpaceBlock( DxfModel model, bool addToModel, bool createBeginAndEnd )
		{
			string name = PaperSpaceName;
			for ( int i = 0; model.AnonymousBlocks.Contains( name ); i++ )
				name = PaperSpaceName + i;
			DxfBlock block = new DxfBlock( createBeginAndEnd );
			block.SetDefaultName( name );
			if ( addToModel )
				model.AnonymousBlocks.Add( block );
			return block;
		}

		/// <summary>
		/// Returns the clone of this block in <paramref name="cloneContext"/>, with clones of its
		/// entities.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlock clone = (DxfBlock)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlock( false );
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the properties of <paramref name="from"/> and clones its entities and its block
		/// begin and end.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlock block = (DxfBlock)from;
			basePoint_ = block.basePoint_;
			flags_ = block.flags_;
			description_ = block.description_;
			externalReference_ = block.externalReference_;
			isExternalReferenceUnloaded_ = block.isExternalReferenceUnloaded_;
			blockUnits_ = block.blockUnits_;
			explodable_ = block.explodable_;
			scaleUniformly_ = block.scaleUniformly_;
			BlockBegin = (DxfBlockBegin)cloneContext.Clone( block.BlockBegin );
			BlockEnd = (DxfBlockEnd)cloneContext.Clone( block.BlockEnd );
			entities_.Clear();
			foreach ( DxfEntity entity in block.entities_ )
				entities_.Add( (DxfEntity)cloneContext.Clone( entity ) );
		}

		private System.Collections.Generic.List<DxfAttributeDefinition> CollectAttributeDefinitions()
		{
			AttributeDefinitionCollector collector = new AttributeDefinitionCollector();
			foreach ( DxfEntity entity in entities_ )
				entity.Accept( collector );
			return collector.Attributes;
		}

		private void SetFlag( BlockFlags flag, bool value )
		{
			if ( value )
				flags_ |= flag;
			else
				flags_ &= ~flag;
		}
	}
}
