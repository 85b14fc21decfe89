using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A table cell style.
	/// </summary>
	public partial class DxfTableCellStyle
	{
		/// <summary>
		/// Gets or sets the back color.
		/// </summary>
		public Color BackColor
		{
			get => backColor_;
			set => backColor_ = value;
		}

		/// <summary>
		/// Gets or sets the border bottom.
		/// </summary>
		public DxfTableBorder BorderBottom
		{
			get => borderBottom_;
			set => borderBottom_ = value;
		}

		/// <summary>
		/// Gets or sets the border inside horizontal.
		/// </summary>
		public DxfTableBorder BorderInsideHorizontal
		{
			get => borderInsideHorizontal_;
			set => borderInsideHorizontal_ = value;
		}

		/// <summary>
		/// Gets or sets the border inside vertical.
		/// </summary>
		public DxfTableBorder BorderInsideVertical
		{
			get => borderInsideVertical_;
			set => borderInsideVertical_ = value;
		}

		/// <summary>
		/// Gets or sets the border left.
		/// </summary>
		public DxfTableBorder BorderLeft
		{
			get => borderLeft_;
			set => borderLeft_ = value;
		}

		/// <summary>
		/// Gets or sets the border right.
		/// </summary>
		public DxfTableBorder BorderRight
		{
			get => borderRight_;
			set => borderRight_ = value;
		}

		/// <summary>
		/// Gets or sets the border top.
		/// </summary>
		public DxfTableBorder BorderTop
		{
			get => borderTop_;
			set => borderTop_ = value;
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
		/// Gets or sets the cell type.
		/// </summary>
		public CellType CellType
		{
			get => cellType_;
			set => cellType_ = value;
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
		/// Gets or sets the content layout flags.
		/// </summary>
		public TableCellContentLayoutFlags ContentLayoutFlags
		{
			get => contentLayoutFlags_;
			set => contentLayoutFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the has margin overrides.
		/// </summary>
		public bool HasMarginOverrides
		{
			get => hasMarginOverrides_;
			set => hasMarginOverrides_ = value;
		}

		/// <summary>
		/// Gets or sets the horizontal left margin.
		/// </summary>
		public double HorizontalLeftMargin
		{
			get => horizontalLeftMargin_;
			set => horizontalLeftMargin_ = value;
		}

		/// <summary>
		/// Gets or sets the horizontal margin.
		/// </summary>
		public double HorizontalMargin
		{
			get => horizontalMargin_;
			set => horizontalMargin_ = value;
		}

		/// <summary>
		/// Gets or sets the horizontal right margin.
		/// </summary>
		public double HorizontalRightMargin
		{
			get => horizontalRightMargin_;
			set => horizontalRightMargin_ = value;
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		public int Id
		{
			get => id_;
			set => id_ = value;
		}

		/// <summary>
		/// Gets or sets the is back color enabled.
		/// </summary>
		public bool IsBackColorEnabled
		{
			get => isBackColorEnabled_;
			set => isBackColorEnabled_ = value;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

		/// <summary>
		/// Gets or sets the raw bit mask.
		/// </summary>
		public short RawBitMask
		{
			get => rawBitMask_;
			set => rawBitMask_ = value;
		}

		/// <summary>
		/// Gets or sets the raw cell class.
		/// </summary>
		public int RawCellClass
		{
			get => rawCellClass_;
			set => rawCellClass_ = value;
		}

		/// <summary>
		/// Gets or sets the raw content layout flags.
		/// </summary>
		public int RawContentLayoutFlags
		{
			get => rawContentLayoutFlags_;
			set => rawContentLayoutFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the raw data flags.
		/// </summary>
		public int RawDataFlags
		{
			get => rawDataFlags_;
			set => rawDataFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the raw margin flags.
		/// </summary>
		public short RawMarginFlags
		{
			get => rawMarginFlags_;
			set => rawMarginFlags_ = value;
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

		/// <summary>
		/// Gets or sets the vertical bottom margin.
		/// </summary>
		public double VerticalBottomMargin
		{
			get => verticalBottomMargin_;
			set => verticalBottomMargin_ = value;
		}

		/// <summary>
		/// Gets or sets the vertical margin.
		/// </summary>
		public double VerticalMargin
		{
			get => verticalMargin_;
			set => verticalMargin_ = value;
		}

		/// <summary>
		/// Gets or sets the vertical top margin.
		/// </summary>
		public double VerticalTopMargin
		{
			get => verticalTopMargin_;
			set => verticalTopMargin_ = value;
		}

		Color backColor_;
		DxfTableBorder borderBottom_;
		DxfTableBorder borderInsideHorizontal_;
		DxfTableBorder borderInsideVertical_;
		DxfTableBorder borderLeft_;
		DxfTableBorder borderRight_;
		DxfTableBorder borderTop_;
		CellAlignment cellAlignment_;
		CellType cellType_;
		Color contentColor_;
		TableCellContentLayoutFlags contentLayoutFlags_;
		bool hasMarginOverrides_;
		double horizontalLeftMargin_;
		double horizontalMargin_;
		double horizontalRightMargin_;
		int id_;
		bool isBackColorEnabled_;
		string name_;
		short rawBitMask_;
		int rawCellClass_;
		int rawContentLayoutFlags_;
		int rawDataFlags_;
		short rawMarginFlags_;
		double textHeight_;
		DxfTextStyle textStyle_;
		DxfValueFormat valueFormat_;
		double verticalBottomMargin_;
		double verticalMargin_;
		double verticalTopMargin_;
	}
}
