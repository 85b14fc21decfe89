namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Polar parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockPolarParameter : DxfBlockTwoPointsParameter
	{
		/// <summary>
		/// Gets or sets the angle.
		/// </summary>
		public DxfBlockParametersValueSet Angle
		{
			get => angle_;
			set => angle_ = value;
		}

		/// <summary>
		/// Gets or sets the angle description.
		/// </summary>
		public string AngleDescription
		{
			get => angleDescription_;
			set => angleDescription_ = value;
		}

		/// <summary>
		/// Gets or sets the angle label text.
		/// </summary>
		public string AngleLabelText
		{
			get => angleLabelText_;
			set => angleLabelText_ = value;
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
			DxfBlockPolarParameter clone = (DxfBlockPolarParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockPolarParameter();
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
			DxfBlockPolarParameter other = (DxfBlockPolarParameter)from;
			angle_ = other.angle_;
			angleDescription_ = other.angleDescription_;
			angleLabelText_ = other.angleLabelText_;
			description_ = other.description_;
			distance_ = other.distance_;
			labelOffset_ = other.labelOffset_;
			labelText_ = other.labelText_;
		}

		DxfBlockParametersValueSet angle_;
		string angleDescription_;
		string angleLabelText_;
		string description_;
		DxfBlockParametersValueSet distance_;
		double labelOffset_;
		string labelText_;
	}
}
