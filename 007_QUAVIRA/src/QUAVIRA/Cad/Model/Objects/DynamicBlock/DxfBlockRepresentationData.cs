using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Links an anonymous block representation to its dynamic block.
	/// </summary>
	public partial class DxfBlockRepresentationData : DxfObject
	{
		/// <summary>
		/// Gets or sets the dynamic block.
		/// </summary>
		public DxfBlock DynamicBlock
		{
			get => dynamicBlock_;
			set => dynamicBlock_ = value;
		}

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		public short Version
		{
			get => version_;
			set => version_ = value;
		}

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockRepresentationData clone = (DxfBlockRepresentationData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockRepresentationData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockRepresentationData other = (DxfBlockRepresentationData)from;
			dynamicBlock_ = other.dynamicBlock_;
			version_ = other.version_;
		}

		DxfBlock dynamicBlock_;
		short version_;
	}
}
