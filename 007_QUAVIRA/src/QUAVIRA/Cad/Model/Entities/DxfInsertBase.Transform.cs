using QUAVIRA.Cad.Base;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfInsertBase
	{
		/// <summary>
		/// From the block's coordinates to world coordinates: the block's base point goes to the
		/// insertion point, after the scale and the rotation about the insert's normal.
		/// </summary>
		public Matrix4D BlockTransform
		{
			get
			{
				Point3D basePoint = block_ == null ? Point3D.Zero : block_.BasePoint;
				double cos = System.Math.Cos( rotation_ ), sin = System.Math.Sin( rotation_ );
				Matrix4D rotation = new Matrix4D(
					cos, -sin, 0, 0,
					sin, cos, 0, 0,
					0, 0, 1, 0,
					0, 0, 0, 1 );
				return DxfUtil.GetToWCSTransform( zAxis_ ) *
					Transformation4D.Translation( (Vector3D)insertionPoint_ ) *
					rotation *
					Transformation4D.Scaling( scaleFactor_.X, scaleFactor_.Y, scaleFactor_.Z ) *
					Transformation4D.Translation( -(Vector3D)basePoint );
			}
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// Moves the insert so that its block lands where <paramref name="matrix"/> puts it: the
		/// new normal, insertion point, rotation and scale are read from the transformed block
		/// axes. A mirroring matrix gives a negative X scale.
		/// </summary>
		internal void TransformInsert( Matrix4D matrix )
		{
			Matrix4D full = matrix * DxfUtil.GetToWCSTransform( zAxis_ );
			Point3D wcsInsertion = full.Transform( insertionPoint_ );
			Vector3D x = matrix.Transform( BlockAxis( 0 ) );
			Vector3D y = matrix.Transform( BlockAxis( 1 ) );
			Vector3D z = matrix.Transform( BlockAxis( 2 ) );
			double sx = x.GetLength(), sy = y.GetLength(), sz = z.GetLength();
			Vector3D normal = Vector3D.CrossProduct( x, y ).GetUnit();
			if ( Vector3D.DotProduct( normal, z ) < 0 )
			{
				// Mirrored: keep the normal of the transformed Z axis, and flip X.
				normal = -normal;
				sx = -sx;
			}
			zAxis_ = normal;
			Matrix4D toOcs = DxfUtil.GetToWCSTransform( zAxis_ ).GetInverse();
			insertionPoint_ = toOcs.Transform( wcsInsertion );
			Vector3D ocsX = toOcs.Transform( x ) / sx;
			rotation_ = System.Math.Atan2( ocsX.Y, ocsX.X );
			scaleFactor_ = new Vector3D( sx, sy, sz );
		}

		/// <summary>
		/// The block's X (0), Y (1) or Z (2) axis in world coordinates, with the insert's scale.
		/// </summary>
		Vector3D BlockAxis( int axis )
		{
			Vector3D unit = axis == 0 ? Vector3D.XAxis : axis == 1 ? Vector3D.YAxis : Vector3D.ZAxis;
			return BlockTransform.Transform( unit );
		}
	}
}
