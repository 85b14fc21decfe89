namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// The allowed values of a parameter: a range, an increment or a list.
	/// </summary>
	public partial class DxfBlockParametersValueSet
	{
		/// <summary>
		/// Gets or sets the bounded above.
		/// </summary>
		public double BoundedAbove
		{
			get => boundedAbove_;
			set => boundedAbove_ = value;
		}

		/// <summary>
		/// Gets or sets the bounded below.
		/// </summary>
		public double BoundedBelow
		{
			get => boundedBelow_;
			set => boundedBelow_ = value;
		}

		/// <summary>
		/// Gets or sets the increment.
		/// </summary>
		public double Increment
		{
			get => increment_;
			set => increment_ = value;
		}

		/// <summary>
		/// Gets or sets the list.
		/// </summary>
		public double[] List
		{
			get => list_;
			set => list_ = value;
		}

		/// <summary>
		/// Gets or sets the value set flags.
		/// </summary>
		public byte ValueSetFlags
		{
			get => valueSetFlags_;
			set => valueSetFlags_ = value;
		}

		double boundedAbove_;
		double boundedBelow_;
		double increment_;
		double[] list_;
		byte valueSetFlags_;
	}
}
