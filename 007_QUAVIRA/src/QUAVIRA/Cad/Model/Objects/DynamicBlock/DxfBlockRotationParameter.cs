using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Rotation parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockRotationParameter : DxfBlockTwoPointsParameter
	{
		/// <summary>
		/// Gets or sets the angle.
		/// </summary>
		public DxfBlockParametersValueSet Angle
		{
			get => angle_;
			set => angle_ = value;
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
		}

		/// <summary>
		/// Gets or sets the label offset.
		/// </summary>
		public double LabelOffset
		{
			get => labelOffset_;
			set => labelOffset_ = value;
		}

		/// <summary>
		/// Gets or sets the label text.
		/// </summary>
		public string LabelText
		{
			get => labelText_;
			set => labelText_ = value;
		}

		/// <summary>
		/// Gets or sets the start point.
		/// </summary>
		public Point3D StartPoint
		{
			get => startPoint_;
			set => startPoint_ = value;
		}

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockRotationParameter clone = (DxfBlockRotationParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockRotationParameter();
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
			DxfBlockRotationParameter other = (DxfBlockRotationParameter)from;
			angle_ = other.angle_;
			description_ = other.description_;
			labelOffset_ = other.labelOffset_;
			labelText_ = other.labelText_;
			startPoint_ = other.startPoint_;
		}

		DxfBlockParametersValueSet angle_;
		string description_;
		double labelOffset_;
		string labelText_;
		Point3D startPoint_;
	}
}
