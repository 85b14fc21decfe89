namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Polygon mesh entity with a spline surface fit.
	/// </summary>
	public partial class DxfPolygonSplineMesh : DxfPolygonMeshBase
	{
		/// <summary>
		/// Gets the approximation points.
		/// </summary>
		public DxfVertex3DCollection ApproximationPoints
		{
			get => approximationPoints_;
		}

		/// <summary>
		/// Gets the control points.
		/// </summary>
		public DxfVertex3DCollection ControlPoints
		{
			get => controlPoints_;
		}

		/// <summary>
		/// Gets or sets the m control point count.
		/// </summary>
		public ushort MControlPointCount
		{
			get => mControlPointCount_;
			set => mControlPointCount_ = value;
		}

		/// <summary>
		/// Gets or sets the n control point count.
		/// </summary>
		public ushort NControlPointCount
		{
			get => nControlPointCount_;
			set => nControlPointCount_ = value;
		}

		/// <summary>
		/// Gets or sets the smooth surface m density.
		/// </summary>
		public ushort SmoothSurfaceMDensity
		{
			get => smoothSurfaceMDensity_;
			set => smoothSurfaceMDensity_ = value;
		}

		/// <summary>
		/// Gets or sets the smooth surface n density.
		/// </summary>
		public ushort SmoothSurfaceNDensity
		{
			get => smoothSurfaceNDensity_;
			set => smoothSurfaceNDensity_ = value;
		}

		/// <summary>
		/// Gets or sets the spline type.
		/// </summary>
		public SplineType SplineType
		{
			get => splineType_;
			set => splineType_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "POLYLINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbPolygonMesh";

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
			DxfPolygonSplineMesh clone = (DxfPolygonSplineMesh)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolygonSplineMesh();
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
			DxfPolygonSplineMesh other = (DxfPolygonSplineMesh)from;
			CopyVertices( approximationPoints_, other.approximationPoints_, cloneContext );
			CopyVertices( controlPoints_, other.controlPoints_, cloneContext );
			mControlPointCount_ = other.mControlPointCount_;
			nControlPointCount_ = other.nControlPointCount_;
			smoothSurfaceMDensity_ = other.smoothSurfaceMDensity_;
			smoothSurfaceNDensity_ = other.smoothSurfaceNDensity_;
			splineType_ = other.splineType_;
		}

		readonly DxfVertex3DCollection approximationPoints_ = new DxfVertex3DCollection();
		readonly DxfVertex3DCollection controlPoints_ = new DxfVertex3DCollection();
		ushort mControlPointCount_;
		ushort nControlPointCount_;
		ushort smoothSurfaceMDensity_;
		ushort smoothSurfaceNDensity_;
		SplineType splineType_;
	}
}
