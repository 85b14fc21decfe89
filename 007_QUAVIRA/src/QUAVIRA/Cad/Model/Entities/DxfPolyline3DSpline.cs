namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 3D polyline entity with spline fit vertices.
	/// </summary>
	public partial class DxfPolyline3DSpline : DxfPolyline3DBase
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
		public override string AcClass => "AcDb3dPolyline";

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
			DxfPolyline3DSpline clone = (DxfPolyline3DSpline)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolyline3DSpline();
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
			DxfPolyline3DSpline other = (DxfPolyline3DSpline)from;
			CopyVertices( approximationPoints_, other.approximationPoints_, cloneContext );
			CopyVertices( controlPoints_, other.controlPoints_, cloneContext );
			splineType_ = other.splineType_;
		}

		readonly DxfVertex3DCollection approximationPoints_ = new DxfVertex3DCollection();
		readonly DxfVertex3DCollection controlPoints_ = new DxfVertex3DCollection();
		SplineType splineType_;
	}
}
