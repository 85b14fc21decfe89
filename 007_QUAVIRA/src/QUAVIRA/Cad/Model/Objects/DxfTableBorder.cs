using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A border of a table cell style.
	/// </summary>
	public partial class DxfTableBorder
	{
		/// <summary>
		/// Gets or sets the border type.
		/// </summary>
		public BorderType BorderType
		{
			get => borderType_;
			set => borderType_ = value;
		}

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		public Color Color
		{
			get => color_;
			set => color_ = value;
		}

		/// <summary>
		/// Gets or sets the double line spacing.
		/// </summary>
		public double DoubleLineSpacing
		{
			get => doubleLineSpacing_;
			set => doubleLineSpacing_ = value;
		}

		/// <summary>
		/// Gets or sets the has data.
		/// </summary>
		public bool HasData
		{
			get => hasData_;
			set => hasData_ = value;
		}

		/// <summary>
		/// Gets or sets the line type.
		/// </summary>
		public DxfLineType LineType
		{
			get => lineType_;
			set => lineType_ = value;
		}

		/// <summary>
		/// Gets or sets the line weight.
		/// </summary>
		public short LineWeight
		{
			get => lineWeight_;
			set => lineWeight_ = value;
		}

		/// <summary>
		/// Gets or sets the override color.
		/// </summary>
		public bool OverrideColor
		{
			get => overrideColor_;
			set => overrideColor_ = value;
		}

		/// <summary>
		/// Gets or sets the override line weight.
		/// </summary>
		public bool OverrideLineWeight
		{
			get => overrideLineWeight_;
			set => overrideLineWeight_ = value;
		}

		/// <summary>
		/// Gets or sets the override visibility.
		/// </summary>
		public bool OverrideVisibility
		{
			get => overrideVisibility_;
			set => overrideVisibility_ = value;
		}

		/// <summary>
		/// Gets or sets the property override flags.
		/// </summary>
		public TableBorderPropertyFlags PropertyOverrideFlags
		{
			get => propertyOverrideFlags_;
			set => propertyOverrideFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the visible.
		/// </summary>
		public bool Visible
		{
			get => visible_;
			set => visible_ = value;
		}

		BorderType borderType_;
		Color color_;
		double doubleLineSpacing_;
		bool hasData_;
		DxfLineType lineType_;
		short lineWeight_;
		bool overrideColor_;
		bool overrideLineWeight_;
		bool overrideVisibility_;
		TableBorderPropertyFlags propertyOverrideFlags_;
		bool visible_;
	}
}
