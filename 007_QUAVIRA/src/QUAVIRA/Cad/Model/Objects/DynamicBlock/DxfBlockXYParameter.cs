namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// XY parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockXYParameter : DxfBlockTwoPointsParameter
	{
		/// <summary>
		/// Gets or sets the description x.
		/// </summary>
		public string DescriptionX
		{
			get => descriptionX_;
			set => descriptionX_ = value;
		}

		/// <summary>
		/// Gets or sets the description y.
		/// </summary>
		public string DescriptionY
		{
			get => descriptionY_;
			set => descriptionY_ = value;
		}

		/// <summary>
		/// Gets or sets the label offset x.
		/// </summary>
		public double LabelOffsetX
		{
			get => labelOffsetX_;
			set => labelOffsetX_ = value;
		}

		/// <summary>
		/// Gets or sets the label offset y.
		/// </summary>
		public double LabelOffsetY
		{
			get => labelOffsetY_;
			set => labelOffsetY_ = value;
		}

		/// <summary>
		/// Gets or sets the label text x.
		/// </summary>
		public string LabelTextX
		{
			get => labelTextX_;
			set => labelTextX_ = value;
		}

		/// <summary>
		/// Gets or sets the label text y.
		/// </summary>
		public string LabelTextY
		{
			get => labelTextY_;
			set => labelTextY_ = value;
		}

		/// <summary>
		/// Gets or sets the parameter value set x.
		/// </summary>
		public DxfBlockParametersValueSet ParameterValueSetX
		{
			get => parameterValueSetX_;
			set => parameterValueSetX_ = value;
		}

		/// <summary>
		/// Gets or sets the parameter value set y.
		/// </summary>
		public DxfBlockParametersValueSet ParameterValueSetY
		{
			get => parameterValueSetY_;
			set => parameterValueSetY_ = value;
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
			DxfBlockXYParameter clone = (DxfBlockXYParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockXYParameter();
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
			DxfBlockXYParameter other = (DxfBlockXYParameter)from;
			descriptionX_ = other.descriptionX_;
			descriptionY_ = other.descriptionY_;
			labelOffsetX_ = other.labelOffsetX_;
			labelOffsetY_ = other.labelOffsetY_;
			labelTextX_ = other.labelTextX_;
			labelTextY_ = other.labelTextY_;
			parameterValueSetX_ = other.parameterValueSetX_;
			parameterValueSetY_ = other.parameterValueSetY_;
		}

		string descriptionX_;
		string descriptionY_;
		double labelOffsetX_;
		double labelOffsetY_;
		string labelTextX_;
		string labelTextY_;
		DxfBlockParametersValueSet parameterValueSetX_;
		DxfBlockParametersValueSet parameterValueSetY_;
	}
}
