using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of dynamic block parameters with one point.
	/// </summary>
	public abstract partial class DxfBlockSinglePointParameter : DxfBlockParameter
	{
		/// <summary>
		/// Gets or sets the base point.
		/// </summary>
		public Point3D BasePoint
		{
			get => basePoint_;
			set => basePoint_ = value;
		}

		/// <summary>
		/// Gets or sets the first property.
		/// </summary>
		public DxfBlockParameterPropertyInfo FirstProperty
		{
			get => firstProperty_;
			set => firstProperty_ = value;
		}

		/// <summary>
		/// Gets or sets the grip id.
		/// </summary>
		public DxfEvalGraph.GraphNodeId GripId
		{
			get => gripId_;
			set => gripId_ = value;
		}

		/// <summary>
		/// Gets or sets the second property.
		/// </summary>
		public DxfBlockParameterPropertyInfo SecondProperty
		{
			get => secondProperty_;
			set => secondProperty_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockSinglePointParameter other = (DxfBlockSinglePointParameter)from;
			basePoint_ = other.basePoint_;
			firstProperty_ = other.firstProperty_;
			gripId_ = other.gripId_;
			secondProperty_ = other.secondProperty_;
		}

		Point3D basePoint_;
		DxfBlockParameterPropertyInfo firstProperty_;
		DxfEvalGraph.GraphNodeId gripId_;
		DxfBlockParameterPropertyInfo secondProperty_;
	}
}
