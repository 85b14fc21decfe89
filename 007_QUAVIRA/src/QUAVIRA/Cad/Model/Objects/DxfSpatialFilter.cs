using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The clipping boundary of a block reference: a polygon in a plane, and optionally a front
	/// and a back clipping plane.
	/// </summary>
	public class DxfSpatialFilter : DxfFilter
	{
		private readonly List<Point2D> clipBoundaryPoints_ = new List<Point2D>();
		private Vector3D clipBoundaryPlaneNormal_ = Vector3D.ZAxis;
		private Point3D clipBoundaryPlaneOrigin_;
		private bool clipBoundaryDisplayEnabled_;
		private double? frontClippingPlaneDistance_;
		private double? backClippingPlaneDistance_;
		private Matrix4D inverseInsertionTransform_ = Matrix4D.Identity;
		private Matrix4D clipBoundaryTransform_ = Matrix4D.Identity;

		/// <summary>
		/// Initializes a filter without a boundary.
		/// </summary>
		public DxfSpatialFilter()
		{
		}

		/// <summary>
		/// Gets the points of the boundary polygon, in the boundary's coordinate system.
		/// </summary>
		public List<Point2D> ClipBoundaryPoints
		{
			get { return clipBoundaryPoints_; }
		}

		/// <summary>
		/// Gets or sets the normal of the plane of the boundary.
		/// </summary>
		public Vector3D ClipBoundaryPlaneNormal
		{
			get { return clipBoundaryPlaneNormal_; }
			set { clipBoundaryPlaneNormal_ = value; }
		}

		/// <summary>
		/// Gets or sets the origin of the plane of the boundary.
		/// </summary>
		public Point3D ClipBoundaryPlaneOrigin
		{
			get { return clipBoundaryPlaneOrigin_; }
			set { clipBoundaryPlaneOrigin_ = value; }
		}

		/// <summary>
		/// Gets or sets whether the boundary is displayed.
		/// </summary>
		public bool ClipBoundaryDisplayEnabled
		{
			get { return clipBoundaryDisplayEnabled_; }
			set { clipBoundaryDisplayEnabled_ = value; }
		}

		/// <summary>
		/// Gets or sets the distance of the front clipping plane, or null when there is none.
		/// </summary>
		public double? FrontClippingPlaneDistance
		{
			get { return frontClippingPlaneDistance_; }
			set { frontClippingPlaneDistance_ = value; }
		}

		/// <summary>
		/// Gets or sets the distance of the back clipping plane, or null when there is none.
		/// </summary>
		public double? BackClippingPlaneDistance
		{
			get { return backClippingPlaneDistance_; }
			set { backClippingPlaneDistance_ = value; }
		}

		/// <summary>
		/// Gets or sets the inverse of the block reference's insertion transform.
		/// </summary>
		public Matrix4D InverseInsertionTransform
		{
			get { return inverseInsertionTransform_; }
			set { inverseInsertionTransform_ = value; }
		}

		/// <summary>
		/// Gets or sets the transform of the boundary to the block's coordinate system.
		/// </summary>
		public Matrix4D ClipBoundaryTransform
		{
			get { return clipBoundaryTransform_; }
			set { clipBoundaryTransform_ = value; }
		}

		/// <summary>Returns "SPATIAL_FILTER".</summary>
		public override string ObjectType
		{
			get { return "SPATIAL_FILTER"; }
		}

		/// <summary>Returns "AcDbSpatialFilter".</summary>
		public override string AcClass
		{
			get { return "AcDbSpatialFilter"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this object in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfSpatialFilter clone = (DxfSpatialFilter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfSpatialFilter();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfSpatialFilter source = (DxfSpatialFilter)from;
			clipBoundaryPoints_.Clear();
			clipBoundaryPoints_.AddRange( source.clipBoundaryPoints_ );
			clipBoundaryPlaneNormal_ = source.clipBoundaryPlaneNormal_;
			clipBoundaryPlaneOrigin_ = source.clipBoundaryPlaneOrigin_;
			clipBoundaryDisplayEnabled_ = source.clipBoundaryDisplayEnabled_;
			frontClippingPlaneDistance_ = source.frontClippingPlaneDistance_;
			backClippingPlaneDistance_ = source.backClippingPlaneDistance_;
			inverseInsertionTransform_ = source.inverseInsertionTransform_;
			clipBoundaryTransform_ = source.clipBoundaryTransform_;
		}
	}
}
