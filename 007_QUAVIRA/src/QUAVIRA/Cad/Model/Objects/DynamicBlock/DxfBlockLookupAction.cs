namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Lookup action of a dynamic block.
	/// </summary>
	public partial class DxfBlockLookupAction : DxfBlockAction
	{
		/// <summary>
		/// Gets or sets the information.
		/// </summary>
		public DxfLookupActionInformation[] Information
		{
			get => information_;
			set => information_ = value;
		}

		/// <summary>
		/// Gets or sets the number of columns.
		/// </summary>
		public int NumberOfColumns
		{
			get => numberOfColumns_;
			set => numberOfColumns_ = value;
		}

		/// <summary>
		/// Gets or sets the number of rows.
		/// </summary>
		public int NumberOfRows
		{
			get => numberOfRows_;
			set => numberOfRows_ = value;
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public string[] Text
		{
			get => text_;
			set => text_ = value;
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
			DxfBlockLookupAction clone = (DxfBlockLookupAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockLookupAction();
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
			DxfBlockLookupAction other = (DxfBlockLookupAction)from;
			information_ = other.information_;
			numberOfColumns_ = other.numberOfColumns_;
			numberOfRows_ = other.numberOfRows_;
			text_ = other.text_;
			unknownFlag_ = other.unknownFlag_;
		}

		DxfLookupActionInformation[] information_;
		int numberOfColumns_;
		int numberOfRows_;
		string[] text_;
		bool unknownFlag_;
	}
}
