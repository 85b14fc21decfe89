using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of dynamic block grips.
	/// </summary>
	public abstract partial class DxfBlockGrip : DxfBlockElement
	{
		/// <summary>
		/// Gets or sets the cycling flag.
		/// </summary>
		public bool CyclingFlag
		{
			get => cyclingFlag_;
			set => cyclingFlag_ = value;
		}

		/// <summary>
		/// Gets or sets the cycling weight.
		/// </summary>
		public int CyclingWeight
		{
			get => cyclingWeight_;
			set => cyclingWeight_ = value;
		}

		/// <summary>
		/// Gets or sets the grip expression1.
		/// </summary>
		public DxfEvalGraph.GraphNodeId GripExpression1
		{
			get => gripExpression1_;
			set => gripExpression1_ = value;
		}

		/// <summary>
		/// Gets or sets the grip expression2.
		/// </summary>
		public DxfEvalGraph.GraphNodeId GripExpression2
		{
			get => gripExpression2_;
			set => gripExpression2_ = value;
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public Point3D Position
		{
			get => position_;
			set => position_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockGrip other = (DxfBlockGrip)from;
			cyclingFlag_ = other.cyclingFlag_;
			cyclingWeight_ = other.cyclingWeight_;
			gripExpression1_ = other.gripExpression1_;
			gripExpression2_ = other.gripExpression2_;
			position_ = other.position_;
		}

		bool cyclingFlag_;
		int cyclingWeight_;
		DxfEvalGraph.GraphNodeId gripExpression1_;
		DxfEvalGraph.GraphNodeId gripExpression2_;
		Point3D position_;
	}
}
