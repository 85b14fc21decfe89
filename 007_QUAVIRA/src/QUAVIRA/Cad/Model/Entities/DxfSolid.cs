using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Solid entity: a filled triangle or quadrilateral.
	/// </summary>
	public partial class DxfSolid : DxfEntity
	{
		/// <summary>
		/// Gets the points.
		/// </summary>
		public List<Point3D> Points
		{
			get => points_;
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
		public override string EntityType => "SOLID";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbTrace";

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
			DxfSolid clone = (DxfSolid)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfSolid();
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
			DxfSolid other = (DxfSolid)from;
			thickness_ = other.thickness_;
			zAxis_ = other.zAxis_;
			points_.Clear();
			points_.AddRange( other.points_ );
		}

		readonly List<Point3D> points_ = new List<Point3D>();
		double thickness_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
