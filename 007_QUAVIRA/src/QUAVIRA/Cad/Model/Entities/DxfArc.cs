namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Arc entity: a circle segment from a start to an end angle.
	/// </summary>
	public partial class DxfArc : DxfCircle
	{
		/// <summary>
		/// Gets or sets the end angle.
		/// </summary>
		public double EndAngle
		{
			get => endAngle_;
			set => endAngle_ = value;
		}

		/// <summary>
		/// Gets or sets the start angle.
		/// </summary>
		public double StartAngle
		{
			get => startAngle_;
			set => startAngle_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "ARC";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbArc";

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
			DxfArc clone = (DxfArc)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfArc();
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
			DxfArc other = (DxfArc)from;
			endAngle_ = other.endAngle_;
			startAngle_ = other.startAngle_;
		}

		double endAngle_;
		double startAngle_;
	}
}
