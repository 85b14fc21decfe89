namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Linear parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockLinearParameter : DxfBlockTwoPointsParameter
	{
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
		}

		/// <summary>
		/// Gets or sets the distance.
		/// </summary>
		public DxfBlockParametersValueSet Distance
		{
			get => distance_;
			set => distance_ = value;
		}

		/// <summary>
		/// Gets or sets the label offset.
		/// </summary>
		public double LabelOffset
		{
			get => labelOffset_;
			set => labelOffset_ = value;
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
			DxfBlockLinearParameter clone = (DxfBlockLinearParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockLinearParameter();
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
			DxfBlockLinearParameter other = (DxfBlockLinearParameter)from;
			description_ = other.description_;
			distance_ = other.distance_;
			labelOffset_ = other.labelOffset_;
			labelText_ = other.labelText_;
		}

		string description_;
		DxfBlockParametersValueSet distance_;
		double labelOffset_;
		string labelText_;
	}
}
