namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Border property overrides of a table cell edge.
	/// </summary>
	public partial class DxfTableBorderOverrides
	{
		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		public Color? Color
		{
			get => color_;
			set => color_ = value;
		}

		/// <summary>
		/// Gets or sets the line weight.
		/// </summary>
		public short? LineWeight
		{
			get => lineWeight_;
			set => lineWeight_ = value;
		}

		/// <summary>
		/// Gets or sets the visible.
		/// </summary>
		public bool? Visible
		{
			get => visible_;
			set => visible_ = value;
		}

		Color? color_;
		short? lineWeight_;
		bool? visible_;
	}
}
