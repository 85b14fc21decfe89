using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfVertex3D
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfVertex3D()
		{
		}

		/// <summary>
		/// Constructor taking the position (world coordinates).
		/// </summary>
		public DxfVertex3D( Point3D position )
		{
			position_ = position;
		}

		/// <summary>
		/// Constructor taking the position's coordinates.
		/// </summary>
		public DxfVertex3D( double x, double y, double z )
			: this( new Point3D( x, y, z ) )
		{
		}

		/// <summary>
		/// Moves the vertex with <paramref name="matrix"/>.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldPosition = position_;
			position_ = matrix.Transform( position_ );
			if ( undoGroup != null )
			{
				Point3D newPosition = position_;
				undoGroup.UndoStack.Push( new Command( this, () => position_ = newPosition, () => position_ = oldPosition ) );
			}
		}
	}

	public abstract partial class DxfPolylineBase
	{
		/// <summary>
		/// Fills <paramref name="target"/> with clones of the vertices of
		/// <paramref name="source"/>.
		/// </summary>
		internal static void CopyVertices( DxfVertex3DCollection target, DxfVertex3DCollection source, CloneContext cloneContext )
		{
			target.Clear();
			foreach ( DxfVertex3D vertex in source )
				target.Add( (DxfVertex3D)vertex.Clone( cloneContext ) );
		}

		/// <summary>
		/// The positions of <paramref name="vertices"/> as one polyline.
		/// </summary>
		internal static Polyline3D GetPolyline( DxfVertex3DCollection vertices, bool closed )
		{
			Polyline3D polyline = new Polyline3D( vertices.Count, closed && vertices.Count > 2 );
			foreach ( DxfVertex3D vertex in vertices )
				polyline.Add( vertex.Position );
			return polyline;
		}
	}
}
