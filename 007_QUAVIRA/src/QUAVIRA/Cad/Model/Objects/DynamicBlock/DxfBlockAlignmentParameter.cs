namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Alignment parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockAlignmentParameter : DxfBlockTwoPointsParameter
	{
		/// <summary>
		/// Gets or sets the is perpendicular.
		/// </summary>
		public bool IsPerpendicular
		{
			get => isPerpendicular_;
			set => isPerpendicular_ = value;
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
			DxfBlockAlignmentParameter clone = (DxfBlockAlignmentParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockAlignmentParameter();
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
			DxfBlockAlignmentParameter other = (DxfBlockAlignmentParameter)from;
			isPerpendicular_ = other.isPerpendicular_;
		}

		bool isPerpendicular_;
	}
}
