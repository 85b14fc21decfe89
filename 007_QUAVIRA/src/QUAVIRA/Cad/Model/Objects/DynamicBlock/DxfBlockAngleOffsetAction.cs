namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of the actions with an angle offset and a distance coefficient.
	/// </summary>
	public abstract partial class DxfBlockAngleOffsetAction : DxfBlockAction
	{
		/// <summary>
		/// Gets or sets the angle offset.
		/// </summary>
		public double AngleOffset
		{
			get => angleOffset_;
			set => angleOffset_ = value;
		}

		/// <summary>
		/// Gets or sets the distance coefficient.
		/// </summary>
		public double DistanceCoefficient
		{
			get => distanceCoefficient_;
			set => distanceCoefficient_ = value;
		}

		/// <summary>
		/// Gets or sets the scale type.
		/// </summary>
		public DxfBlockAction.ScaleTypeXY ScaleType
		{
			get => scaleType_;
			set => scaleType_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown1.
		/// </summary>
		public int Unknown1
		{
			get => unknown1_;
			set => unknown1_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown2.
		/// </summary>
		public int Unknown2
		{
			get => unknown2_;
			set => unknown2_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockAngleOffsetAction other = (DxfBlockAngleOffsetAction)from;
			angleOffset_ = other.angleOffset_;
			distanceCoefficient_ = other.distanceCoefficient_;
			scaleType_ = other.scaleType_;
			unknown1_ = other.unknown1_;
			unknown2_ = other.unknown2_;
		}

		double angleOffset_;
		double distanceCoefficient_;
		DxfBlockAction.ScaleTypeXY scaleType_;
		int unknown1_;
		int unknown2_;
	}
}
