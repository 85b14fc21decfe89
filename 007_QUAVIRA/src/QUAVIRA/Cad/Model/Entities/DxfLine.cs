using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Line entity.
	/// </summary>
	public partial class DxfLine : DxfEntity
	{
		/// <summary>
		/// Gets or sets the end.
		/// </summary>
		public Point3D End
		{
			get => end_;
			set => end_ = value;
		}

		/// <summary>
		/// Gets or sets the start.
		/// </summary>
		public Point3D Start
		{
			get => start_;
			set => start_ = value;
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
		public override string EntityType => "LINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbLine";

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
			DxfLine clone = (DxfLine)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLine();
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
			DxfLine other = (DxfLine)from;
			end_ = other.end_;
			start_ = other.start_;
			thickness_ = other.thickness_;
			zAxis_ = other.zAxis_;
		}

		Point3D end_;
		Point3D start_;
		double thickness_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
