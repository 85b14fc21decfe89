using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 3D face entity: a triangle or quadrilateral in space.
	/// </summary>
	public partial class Dxf3DFace : DxfEntity
	{
		/// <summary>
		/// Gets the points.
		/// </summary>
		public List<Point3D> Points
		{
			get => points_;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "3DFACE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbFace";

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
			Dxf3DFace clone = (Dxf3DFace)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new Dxf3DFace();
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
			Dxf3DFace other = (Dxf3DFace)from;
			points_.Clear();
			points_.AddRange( other.points_ );
			invisibleEdgeFlags_ = other.invisibleEdgeFlags_;
		}

		readonly List<Point3D> points_ = new List<Point3D>();
	}
}
