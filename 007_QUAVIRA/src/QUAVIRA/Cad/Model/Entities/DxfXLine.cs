using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Construction line entity: an infinite line.
	/// </summary>
	public partial class DxfXLine : DxfEntity
	{
		/// <summary>
		/// Gets or sets the direction.
		/// </summary>
		public Vector3D Direction
		{
			get => direction_;
			set => direction_ = value;
		}

		/// <summary>
		/// Gets or sets the start point.
		/// </summary>
		public Point3D StartPoint
		{
			get => startPoint_;
			set => startPoint_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "XLINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbXline";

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
			DxfXLine clone = (DxfXLine)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfXLine();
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
			DxfXLine other = (DxfXLine)from;
			direction_ = other.direction_;
			startPoint_ = other.startPoint_;
		}

		Vector3D direction_ = Vector3D.XAxis;
		Point3D startPoint_;
	}
}
