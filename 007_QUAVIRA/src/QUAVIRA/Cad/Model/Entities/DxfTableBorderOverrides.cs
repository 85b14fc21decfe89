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

		/// <summary>
		/// Whether any border property is overridden.
		/// </summary>
		public bool HasOverrides => color_.HasValue || lineWeight_.HasValue || visible_.HasValue;

		/// <summary>
		/// Copies the overrides of <paramref name="other"/> into this one.
		/// </summary>
		public void CopyFrom( DxfTableBorderOverrides other, CloneContext cloneContext )
		{
			color_ = other.color_;
			lineWeight_ = other.lineWeight_;
			visible_ = other.visible_;
		}

		Color? color_;
		short? lineWeight_;
		bool? visible_;
	}
}
