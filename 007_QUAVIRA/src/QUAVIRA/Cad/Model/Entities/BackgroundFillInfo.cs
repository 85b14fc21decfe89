namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The background fill of a multiline text: its colour, transparency, and how far it reaches
	/// beyond the text, as a factor of the text height.
	/// </summary>
	public class BackgroundFillInfo
	{
		/// <summary>
		/// The fill colour.
		/// </summary>
		public Color Color
		{
			get => color_;
			set => color_ = value;
		}

		/// <summary>
		/// The fill's transparency.
		/// </summary>
		public Transparency Transparency
		{
			get => transparency_;
			set => transparency_ = value;
		}

		/// <summary>
		/// The size of the filled box as a factor of the text height: 1 fits the text, 1.5 (the
		/// default) leaves a quarter of the height on each side.
		/// </summary>
		public double BorderOffsetFactor
		{
			get => borderOffsetFactor_;
			set => borderOffsetFactor_ = value;
		}

		Color color_ = Color.ByLayer;
		Transparency transparency_ = Transparency.ByLayer;
		double borderOffsetFactor_ = 1.5;
	}
}
