namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Block reference (insert) entity.
	/// </summary>
	public partial class DxfInsert : DxfInsertBase
	{
		/// <summary>
		/// Gets or sets the column count.
		/// </summary>
		public ushort ColumnCount
		{
			get => columnCount_;
			set => columnCount_ = value;
		}

		/// <summary>
		/// Gets or sets the column spacing.
		/// </summary>
		public double ColumnSpacing
		{
			get => columnSpacing_;
			set => columnSpacing_ = value;
		}

		/// <summary>
		/// Gets or sets the row count.
		/// </summary>
		public ushort RowCount
		{
			get => rowCount_;
			set => rowCount_ = value;
		}

		/// <summary>
		/// Gets or sets the row spacing.
		/// </summary>
		public double RowSpacing
		{
			get => rowSpacing_;
			set => rowSpacing_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "INSERT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockReference";

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this entity.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfInsert clone = (DxfInsert)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfInsert();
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
			DxfInsert other = (DxfInsert)from;
			columnCount_ = other.columnCount_;
			columnSpacing_ = other.columnSpacing_;
			rowCount_ = other.rowCount_;
			rowSpacing_ = other.rowSpacing_;
		}

		ushort columnCount_;
		double columnSpacing_;
		ushort rowCount_;
		double rowSpacing_;
	}
}
