using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of dynamic block parameters with two points.
	/// </summary>
	public abstract partial class DxfBlockTwoPointsParameter : DxfBlockParameter
	{
		/// <summary>
		/// Which point of a two point parameter is the base point.
		/// </summary>
		public enum PointType : short
		{
			/// <summary>Start.</summary>
			Start = 0,
			/// <summary>End.</summary>
			End = 1,
			/// <summary>Both.</summary>
			Both = 2
		}

		/// <summary>
		/// Gets or sets the base point.
		/// </summary>
		public DxfBlockTwoPointsParameter.PointType BasePoint
		{
			get => basePoint_;
			set => basePoint_ = value;
		}

		/// <summary>
		/// Gets or sets the first point.
		/// </summary>
		public Point3D FirstPoint
		{
			get => firstPoint_;
			set => firstPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the grip ids.
		/// </summary>
		public DxfEvalGraph.GraphNodeId[] GripIds
		{
			get => gripIds_;
			set => gripIds_ = value;
		}

		/// <summary>
		/// Gets or sets the properties.
		/// </summary>
		public DxfBlockParameterPropertyInfo[] Properties
		{
			get => properties_;
			set => properties_ = value;
		}

		/// <summary>
		/// Gets or sets the second point.
		/// </summary>
		public Point3D SecondPoint
		{
			get => secondPoint_;
			set => secondPoint_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockTwoPointsParameter other = (DxfBlockTwoPointsParameter)from;
			basePoint_ = other.basePoint_;
			firstPoint_ = other.firstPoint_;
			gripIds_ = other.gripIds_;
			properties_ = other.properties_;
			secondPoint_ = other.secondPoint_;
		}

		DxfBlockTwoPointsParameter.PointType basePoint_;
		Point3D firstPoint_;
		DxfEvalGraph.GraphNodeId[] gripIds_;
		DxfBlockParameterPropertyInfo[] properties_;
		Point3D secondPoint_;
	}
}
