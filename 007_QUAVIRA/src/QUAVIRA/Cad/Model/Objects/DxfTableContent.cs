namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Table content object.
	/// </summary>
	public partial class DxfTableContent : DxfFormattedTableData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "TABLECONTENT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbTableContent";

		/// <summary>
		/// Gets or sets the flow direction.
		/// </summary>
		public TableFlowDirection? FlowDirection
		{
			get => flowDirection_;
			set => flowDirection_ = value;
		}

		/// <summary>
		/// Gets or sets the suppress header row.
		/// </summary>
		public bool? SuppressHeaderRow
		{
			get => suppressHeaderRow_;
			set => suppressHeaderRow_ = value;
		}

		/// <summary>
		/// Gets or sets the suppress title.
		/// </summary>
		public bool? SuppressTitle
		{
			get => suppressTitle_;
			set => suppressTitle_ = value;
		}

		/// <summary>
		/// Gets or sets the table style.
		/// </summary>
		public DxfTableStyle TableStyle
		{
			get => tableStyle_;
			set => tableStyle_ = value;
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
			DxfTableContent clone = (DxfTableContent)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTableContent();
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
			DxfTableContent other = (DxfTableContent)from;
			flowDirection_ = other.flowDirection_;
			suppressHeaderRow_ = other.suppressHeaderRow_;
			suppressTitle_ = other.suppressTitle_;
			tableStyle_ = other.tableStyle_;
		}

		TableFlowDirection? flowDirection_;
		bool? suppressHeaderRow_;
		bool? suppressTitle_;
		DxfTableStyle tableStyle_;
	}
}
