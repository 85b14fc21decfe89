using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Point entity.
	/// </summary>
	public partial class DxfPoint : DxfEntity
	{
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public Point3D Position
		{
			get => position_;
			set => position_ = value;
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
		/// Gets or sets the x axis angle.
		/// </summary>
		public double XAxisAngle
		{
			get => xAxisAngle_;
			set => xAxisAngle_ = value;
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
		public override string EntityType => "POINT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbPoint";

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
			DxfPoint clone = (DxfPoint)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPoint();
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
			DxfPoint other = (DxfPoint)from;
			position_ = other.position_;
			thickness_ = other.thickness_;
			xAxisAngle_ = other.xAxisAngle_;
			zAxis_ = other.zAxis_;
		}

		Point3D position_;
		double thickness_;
		double xAxisAngle_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
