using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Circle entity.
	/// </summary>
	public partial class DxfCircle : DxfEntity
	{
		/// <summary>
		/// Gets or sets the center.
		/// </summary>
		public Point3D Center
		{
			get => center_;
			set => center_ = value;
		}

		/// <summary>
		/// Gets or sets the radius.
		/// </summary>
		public double Radius
		{
			get => radius_;
			set => radius_ = value;
		}

		/// <summary>
		/// Gets or sets the thickness.
		/// </summary>
		public double Thickness
		{
			get => thickness_;
			set => thickness_ = value;
		}

		/// <summary>
		/// Gets or sets the z axis.
		/// </summary>
		public Vector3D ZAxis
		{
			get => zAxis_;
			set => zAxis_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "CIRCLE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbCircle";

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
			DxfCircle clone = (DxfCircle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfCircle();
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
			DxfCircle other = (DxfCircle)from;
			center_ = other.center_;
			radius_ = other.radius_;
			thickness_ = other.thickness_;
			zAxis_ = other.zAxis_;
		}

		Point3D center_;
		double radius_;
		double thickness_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
