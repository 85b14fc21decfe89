using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The drawing order of the entities of a block: entities listed here are drawn in the order of
	/// their sort handles rather than of their own handles. It stands in the extension dictionary
	/// of the block.
	/// </summary>
	public class DxfSortEntsTable : DxfObject
	{
		private DxfObjectReference ownerBlockRef_ = DxfObjectReference.Null;
		private readonly List<DxfEntitySortWrapper> entitySortWrappers_ = new List<DxfEntitySortWrapper>();

		/// <summary>
		/// Initializes an empty table.
		/// </summary>
		public DxfSortEntsTable()
		{
		}

		/// <summary>
		/// Gets or sets the block whose entities are ordered.
		/// </summary>
		public DxfBlock OwnerBlock
		{
			get { return (DxfBlock)ownerBlockRef_.Value; }
			set { ownerBlockRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Gets the entities with their sort handles.
		/// </summary>
		public List<DxfEntitySortWrapper> EntitySortWrappers
		{
			get { return entitySortWrappers_; }
		}

		/// <summary>
		/// Adds an entity with the handle that gives its place in the drawing order.
		/// </summary>
		public void Add( DxfEntity entity, ulong sortHandle )
		{
			entitySortWrappers_.Add( new DxfEntitySortWrapper( entity, sortHandle ) );
		}

		/// <summary>Returns "SORTENTSTABLE".</summary>
		public override string ObjectType
		{
			get { return "SORTENTSTABLE"; }
		}

		/// <summary>Returns "AcDbSortentsTable".</summary>
		public override string AcClass
		{
			get { return "AcDbSortentsTable"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this object in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfSortEntsTable clone = (DxfSortEntsTable)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfSortEntsTable();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the block and the entries of <paramref name="from"/>, resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfSortEntsTable source = (DxfSortEntsTable)from;
			OwnerBlock = (DxfBlock)cloneContext.CloneReference( source.OwnerBlock );
			entitySortWrappers_.Clear();
			foreach ( DxfEntitySortWrapper wrapper in source.entitySortWrappers_ )
			{
				DxfEntity entity = (DxfEntity)cloneContext.CloneReference( wrapper.Entity );
				if ( entity != null )
					Add( entity, wrapper.SortHandle );
			}
		}
	}
}
