namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Visibility parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockVisibilityParameter : DxfBlockSinglePointParameter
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
		/// Gets the handle set.
		/// </summary>
		public DxfHandledObjectCollection<DxfHandledObject> HandleSet
		{
			get => handleSet_;
			set => handleSet_ = value;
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
		/// Gets or sets the unknown flag.
		/// </summary>
		public bool UnknownFlag
		{
			get => unknownFlag_;
			set => unknownFlag_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown flag2.
		/// </summary>
		public bool UnknownFlag2
		{
			get => unknownFlag2_;
			set => unknownFlag2_ = value;
		}

		/// <summary>
		/// Gets or sets the visibility states.
		/// </summary>
		public DxfVisibilityState[] VisibilityStates
		{
			get => visibilityStates_;
			set => visibilityStates_ = value;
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
			DxfBlockVisibilityParameter clone = (DxfBlockVisibilityParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockVisibilityParameter();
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
			DxfBlockVisibilityParameter other = (DxfBlockVisibilityParameter)from;
			description_ = other.description_;
			labelText_ = other.labelText_;
			unknownFlag_ = other.unknownFlag_;
			unknownFlag2_ = other.unknownFlag2_;
			visibilityStates_ = other.visibilityStates_;
		}

		string description_;
		DxfHandledObjectCollection<DxfHandledObject> handleSet_ = new DxfHandledObjectCollection<DxfHandledObject>(null);
		string labelText_;
		bool unknownFlag_;
		bool unknownFlag2_;
		DxfVisibilityState[] visibilityStates_;
	}
}
