namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 2D polyline entity with spline fit vertices.
	/// </summary>
	public partial class DxfPolyline2DSpline : DxfPolyline2DBase
	{
		/// <summary>
		/// Gets the approximation points.
		/// </summary>
		public DxfVertex2DCollection ApproximationPoints
		{
			get => approximationPoints_;
		}

		/// <summary>
		/// Gets the control points.
		/// </summary>
		public DxfVertex2DCollection ControlPoints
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

		readonly DxfVertex2DCollection approximationPoints_ = new DxfVertex2DCollection();
		readonly DxfVertex2DCollection controlPoints_ = new DxfVertex2DCollection();
		SplineType splineType_;
	}
}
