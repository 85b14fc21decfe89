using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The BLOCK entity that opens a block definition in a file.
	/// </summary>
	public class DxfBlockBegin : DxfEntity
	{
		private DxfObjectReference blockRef_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes a block begin that belongs to no block yet.
		/// </summary>
		public DxfBlockBegin()
		{
		}

		/// <summary>
		/// Gets the block this entity opens; set by <see cref="DxfBlock.BlockBegin"/>.
		/// </summary>
		public DxfBlock Block
		{
			get { return (DxfBlock)blockRef_.Value; }
			internal set { blockRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Returns "BLOCK".</summary>
		public override string EntityType
		{
			get { return "BLOCK"; }
		}

		/// <summary>Returns "AcDbBlockBegin".</summary>
		public override string AcClass
		{
			get { return "AcDbBlockBegin"; }
		}

		/// <summary>
		/// Block begins are not visited; a visitor walks the block's entities instead.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
		}

		/// <summary>
		/// Returns the clone of this entity in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockBegin clone = (DxfBlockBegin)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockBegin();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
