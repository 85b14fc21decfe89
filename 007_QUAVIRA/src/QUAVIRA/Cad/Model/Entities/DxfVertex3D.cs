using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 3D polyline or mesh vertex.
	/// </summary>
	public partial class DxfVertex3D : DxfEntity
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
		/// The entity type name.
		/// </summary>
		public override string EntityType => "VERTEX";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDb3dPolylineVertex";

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
			DxfVertex3D clone = (DxfVertex3D)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfVertex3D();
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
			DxfVertex3D other = (DxfVertex3D)from;
			position_ = other.position_;
		}

		Point3D position_;
	}
}
