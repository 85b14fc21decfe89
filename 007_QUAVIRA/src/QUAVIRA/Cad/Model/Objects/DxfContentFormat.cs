using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Content format of a table cell style.
	/// </summary>
	public partial class DxfContentFormat
	{
		/// <summary>
		/// Gets or sets the block scale.
		/// </summary>
		public double BlockScale
		{
			get => blockScale_;
			set => blockScale_ = value;
		}

		/// <summary>
		/// Gets or sets the cell alignment.
		/// </summary>
		public CellAlignment CellAlignment
		{
			get => cellAlignment_;
			set => cellAlignment_ = value;
		}

		/// <summary>
		/// Gets or sets the content color.
		/// </summary>
		public Color ContentColor
		{
			get => contentColor_;
			set => contentColor_ = value;
		}

		/// <summary>
		/// Gets or sets the raw text flags.
		/// </summary>
		public int RawTextFlags
		{
			get => rawTextFlags_;
			set => rawTextFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the raw text height and value format flags.
		/// </summary>
		public int RawTextHeightAndValueFormatFlags
		{
			get => rawTextHeightAndValueFormatFlags_;
			set => rawTextHeightAndValueFormatFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		public double Rotation
		{
			get => rotation_;
			set => rotation_ = value;
		}

		/// <summary>
		/// Gets or sets the text height.
		/// </summary>
		public double TextHeight
		{
			get => textHeight_;
			set => textHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the text style.
		/// </summary>
		public DxfTextStyle TextStyle
		{
			get => textStyle_;
			set => textStyle_ = value;
		}

		/// <summary>
		/// Gets or sets the value format.
		/// </summary>
		public DxfValueFormat ValueFormat
		{
			get => valueFormat_;
			set => valueFormat_ = value;
		}

		double blockScale_;
		CellAlignment cellAlignment_;
		Color contentColor_;
		int rawTextFlags_;
		int rawTextHeightAndValueFormatFlags_;
		double rotation_;
		double textHeight_;
		DxfTextStyle textStyle_;
		DxfValueFormat valueFormat_;
	}
}
