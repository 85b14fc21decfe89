namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Array action of a dynamic block.
	/// </summary>
	public partial class DxfBlockArrayAction : DxfBlockAction
	{
		/// <summary>
		/// Gets or sets the action connections.
		/// </summary>
		public DxfConnectionPoint[] ActionConnections
		{
			get => actionConnections_;
			set => actionConnections_ = value;
		}

		/// <summary>
		/// Gets or sets the column offset.
		/// </summary>
		public double ColumnOffset
		{
			get => columnOffset_;
			set => columnOffset_ = value;
		}

		/// <summary>
		/// Gets or sets the row offset.
		/// </summary>
		public double RowOffset
		{
			get => rowOffset_;
			set => rowOffset_ = value;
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
			DxfBlockArrayAction clone = (DxfBlockArrayAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockArrayAction();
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
			DxfBlockArrayAction other = (DxfBlockArrayAction)from;
			actionConnections_ = other.actionConnections_;
			columnOffset_ = other.columnOffset_;
			rowOffset_ = other.rowOffset_;
		}

		DxfConnectionPoint[] actionConnections_;
		double columnOffset_;
		double rowOffset_;
	}
}
