namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// LookUp parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockLookUpParameter : DxfBlockSinglePointParameter
	{
		/// <summary>
		/// Gets or sets the action id.
		/// </summary>
		public DxfEvalGraph.GraphNodeId ActionId
		{
			get => actionId_;
			set => actionId_ = value;
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
		}

		/// <summary>
		/// Gets or sets the label text.
		/// </summary>
		public string LabelText
		{
			get => labelText_;
			set => labelText_ = value;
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
			DxfBlockLookUpParameter clone = (DxfBlockLookUpParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockLookUpParameter();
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
			DxfBlockLookUpParameter other = (DxfBlockLookUpParameter)from;
			actionId_ = other.actionId_;
			description_ = other.description_;
			labelText_ = other.labelText_;
		}

		DxfEvalGraph.GraphNodeId actionId_;
		string description_;
		string labelText_;
	}
}
