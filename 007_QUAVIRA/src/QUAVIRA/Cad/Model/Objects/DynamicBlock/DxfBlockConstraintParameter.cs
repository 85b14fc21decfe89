namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Base class of dynamic block constraint parameters.
	/// </summary>
	public abstract partial class DxfBlockConstraintParameter : DxfBlockParameter
	{
		/// <summary>
		/// Gets or sets the dependency.
		/// </summary>
		public DxfHandledObject Dependency
		{
			get => dependency_;
			set => dependency_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockConstraintParameter other = (DxfBlockConstraintParameter)from;
			dependency_ = other.dependency_;
		}

		DxfHandledObject dependency_;
	}
}
