using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The ENDBLK entity that closes a block definition in a file.
	/// </summary>
	public class DxfBlockEnd : DxfEntity
	{
		private DxfObjectReference blockRef_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes a block end that belongs to no block yet.
		/// </summary>
		public DxfBlockEnd()
		{
		}

		/// <summary>
		/// Gets the block this entity closes; set by <see cref="DxfBlock.BlockEnd"/>.
		/// </summary>
		public DxfBlock Block
		{
			get { return (DxfBlock)blockRef_.Value; }
			internal set { blockRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Returns "ENDBLK".</summary>
		public override string EntityType
		{
			get { return "ENDBLK"; }
		}

		/// <summary>Returns "AcDbBlockEnd".</summary>
		public override string AcClass
		{
			get { return "AcDbBlockEnd"; }
		}

		/// <summary>
		/// Block ends are not visited; a visitor walks the block's entities instead.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
		}

		/// <summary>
		/// Returns the clone of this entity in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockEnd clone = (DxfBlockEnd)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockEnd();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
