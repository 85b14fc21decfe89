namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// The connection points of a property of a parameter.
	/// </summary>
	public partial class DxfBlockParameterPropertyInfo
	{
		/// <summary>
		/// Gets or sets the connection points.
		/// </summary>
		public DxfConnectionPoint[] ConnectionPoints
		{
			get => connectionPoints_;
			set => connectionPoints_ = value;
		}

		DxfConnectionPoint[] connectionPoints_;
	}
}
