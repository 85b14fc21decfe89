using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A table cell style: a content format with a background, margins and six borders. A table
	/// style holds named ones; a table, its rows, columns and cells hold one each of overrides.
	/// As for the content format, the values are set through the Set... methods and the flags of
	/// what is overridden are kept apart (<see cref="OverrideFlags"/>,
	/// <see cref="MarginOverrideFlags"/>).
	/// </summary>
	public class DxfTableCellStyle : DxfContentFormat
	{
		/// <summary>
		/// Gets or sets the style's id in its table style (1 title, 2 header, 3 data; 0 for
		/// overrides).
		/// </summary>
		public int Id
		{
			get => id_;
			set => id_ = value;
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
		/// Gets or sets the kind of cells the style is for (title, header, data).
		/// </summary>
		public CellType CellType
		{
			get => cellType_;
			set => cellType_ = value;
		}

		/// <summary>
		/// Gets or sets what the style belongs to (a cell, row, column, table data or table).
		/// </summary>
		public CellStyleType StyleType
		{
			get => styleType_;
			set => styleType_ = value;
		}

		/// <summary>
		/// Gets or sets the style properties (background, margins, content layout) it overrides.
		/// </summary>
		public TableCellStylePropertyFlags OverrideFlags
		{
			get => overrideFlags_;
			set => overrideFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the merge flags.
		/// </summary>
		public TableCellStylePropertyFlags MergeFlags
		{
			get => mergeFlags_;
			set => mergeFlags_ = value;
		}

		/// <summary>
		/// Gets the background colour.
		/// </summary>
		public Color BackColor => backColor_;

		/// <summary>
		/// Gets or sets whether the background is filled (older files, which keep no override
		/// flags).
		/// </summary>
		public bool IsBackColorEnabled
		{
			get => isBackColorEnabled_;
			set => isBackColorEnabled_ = value;
		}

		/// <summary>
		/// Gets how several contents of a cell are laid out.
		/// </summary>
		public TableCellContentLayoutFlags ContentLayoutFlags => contentLayoutFlags_;

		/// <summary>
		/// Gets or sets the margin flags: bit 1 set when the style holds margins of its own.
		/// </summary>
		public short MarginOverrideFlags
		{
			get => marginOverrideFlags_;
			set => marginOverrideFlags_ = value;
		}

		/// <summary>
		/// Gets or sets whether the style holds margins of its own (bit 1 of
		/// <see cref="MarginOverrideFlags"/>).
		/// </summary>
		public bool HasMarginOverrides
		{
			get => ( marginOverrideFlags_ & 1 ) != 0;
			set => marginOverrideFlags_ = value ? (short)( marginOverrideFlags_ | 1 ) : (short)( marginOverrideFlags_ & ~1 );
		}

		/// <summary>
		/// Gets the vertical (top) margin.
		/// </summary>
		public double VerticalMargin => margins_[0];

		/// <summary>
		/// Gets the horizontal (left) margin.
		/// </summary>
		public double HorizontalMargin => margins_[1];

		/// <summary>
		/// Gets the bottom margin.
		/// </summary>
		public double BottomMargin => margins_[2];

		/// <summary>
		/// Gets the right margin.
		/// </summary>
		public double RightMargin => margins_[3];

		/// <summary>
		/// Gets the horizontal spacing between the contents of a cell.
		/// </summary>
		public double HorizontalSpacing => margins_[4];

		/// <summary>
		/// Gets the vertical spacing between the contents of a cell.
		/// </summary>
		public double VerticalSpacing => margins_[5];

		/// <summary>
		/// Whether the style overrides the vertical (top) margin.
		/// </summary>
		public bool OverrideVerticalMargin => ( overrideFlags_ & TableCellStylePropertyFlags.MarginTop ) != 0;

		/// <summary>
		/// Whether the style overrides the horizontal (left) margin.
		/// </summary>
		public bool OverrideHorizontalMargin => ( overrideFlags_ & TableCellStylePropertyFlags.MarginLeft ) != 0;

		/// <summary>
		/// Gets the top border.
		/// </summary>
		public DxfTableBorder BorderTop => borders_[2];

		/// <summary>
		/// Gets the right border.
		/// </summary>
		public DxfTableBorder BorderRight => borders_[3];

		/// <summary>
		/// Gets the bottom border.
		/// </summary>
		public DxfTableBorder BorderBottom => borders_[4];

		/// <summary>
		/// Gets the left border.
		/// </summary>
		public DxfTableBorder BorderLeft => borders_[5];

		/// <summary>
		/// Gets the inside horizontal border (between rows).
		/// </summary>
		public DxfTableBorder BorderInsideHorizontal => borders_[0];

		/// <summary>
		/// Gets the inside vertical border (between columns).
		/// </summary>
		public DxfTableBorder BorderInsideVertical => borders_[1];

		/// <summary>
		/// The border at <paramref name="index"/>: 0 inside horizontal, 1 inside vertical, 2 top,
		/// 3 right, 4 bottom, 5 left.
		/// </summary>
		public DxfTableBorder GetBorder( int index )
		{
			return borders_[index];
		}

		/// <summary>
		/// The number of borders that hold data of their own.
		/// </summary>
		public int CountBorders()
		{
			int count = 0;
			foreach ( DxfTableBorder border in borders_ )
			{
				if ( border.HasData )
					count++;
			}
			return count;
		}

		/// <summary>
		/// Sets the background colour.
		/// </summary>
		public void SetBackColor( Color color )
		{
			backColor_ = color;
		}

		/// <summary>
		/// Sets the content layout.
		/// </summary>
		public void SetContentLayoutFlags( TableCellContentLayoutFlags flags )
		{
			contentLayoutFlags_ = flags;
		}

		/// <summary>
		/// Sets the vertical (top) margin.
		/// </summary>
		public void SetVerticalMargin( double margin )
		{
			margins_[0] = margin;
		}

		/// <summary>
		/// Sets the horizontal (left) margin.
		/// </summary>
		public void SetHorizontalMargin( double margin )
		{
			margins_[1] = margin;
		}

		/// <summary>
		/// Sets the bottom margin.
		/// </summary>
		public void SetBottomMargin( double margin )
		{
			margins_[2] = margin;
		}

		/// <summary>
		/// Sets the right margin.
		/// </summary>
		public void SetRightMargin( double margin )
		{
			margins_[3] = margin;
		}

		/// <summary>
		/// Sets the horizontal spacing between the contents of a cell.
		/// </summary>
		public void SetHorizontalSpacing( double spacing )
		{
			margins_[4] = spacing;
		}

		/// <summary>
		/// Sets the vertical spacing between the contents of a cell.
		/// </summary>
		public void SetVerticalSpacing( double spacing )
		{
			margins_[5] = spacing;
		}

		/// <summary>
		/// Copies the values of <paramref name="other"/> into this style (the borders into the
		/// borders this style holds).
		/// </summary>
		public override void CopyFrom( DxfContentFormat other, CloneContext cloneContext )
		{
			base.CopyFrom( other, cloneContext );
			DxfTableCellStyle style = other as DxfTableCellStyle;
			if ( style == null )
				return;
			id_ = style.id_;
			name_ = style.name_;
			cellType_ = style.cellType_;
			styleType_ = style.styleType_;
			overrideFlags_ = style.overrideFlags_;
			mergeFlags_ = style.mergeFlags_;
			backColor_ = style.backColor_;
			isBackColorEnabled_ = style.isBackColorEnabled_;
			contentLayoutFlags_ = style.contentLayoutFlags_;
			marginOverrideFlags_ = style.marginOverrideFlags_;
			style.margins_.CopyTo( margins_, 0 );
			for ( int i = 0; i < borders_.Length; i++ )
				borders_[i].CopyFrom( style.borders_[i], cloneContext );
		}

		/// <summary>
		/// A copy of this style.
		/// </summary>
		public DxfTableCellStyle Clone( CloneContext cloneContext )
		{
			DxfTableCellStyle clone = new DxfTableCellStyle();
			clone.CopyFrom( this, cloneContext );
			return clone;
		}

		/// <summary>
		/// Writes the style as an entry of a cell style map (group 300 and the blocks the DXF
		/// reader reads back: the style's properties between "PropStart" and "PropEnd", with its
		/// content format, margins and borders nested in them).
		/// </summary>
		internal void Write( DxfWriter writer )
		{
			writer.WriteValue( 300, "CELLSTYLE" );
			writer.WriteValue( 1, "PropStart" );
			writer.WriteValue( 90, (int)styleType_ );
			writer.WriteValue( 170, Flags );
			writer.WriteValue( 91, (int)overrideFlags_ );
			writer.WriteValue( 92, (int)mergeFlags_ );
			writer.WriteValue( 93, (int)contentLayoutFlags_ );
			writer.WriteValue( 300, "Background" );
			writer.WriteValue( 1, "ColorStart" );
			writer.WriteValue( 90, (int)PropertyOverrideFlags );
			writer.WriteValue( 91, (int)PropertyFlags );
			writer.WriteValue( 92, (int)ValueFormat.DataType );
			writer.WriteValue( 93, (int)ValueFormat.UnitType );
			writer.WriteValue( 300, ValueFormat.FormatString ?? string.Empty );
			writer.WriteValue( 40, Rotation );
			writer.WriteValue( 140, BlockScale );
			writer.WriteValue( 94, (int)CellAlignment );
			writer.WriteColor( 62, ContentColor );
			if ( TextStyle != null )
				writer.WriteObjectReference( 340, TextStyle );
			writer.WriteValue( 144, TextHeight );
			writer.WriteValue( 309, "ColorEnd" );
			writer.WriteValue( 171, marginOverrideFlags_ );
			if ( HasMarginOverrides )
			{
				writer.WriteValue( 301, "Margins" );
				writer.WriteValue( 1, "MarginStart" );
				foreach ( double margin in margins_ )
					writer.WriteValue( 40, margin );
				writer.WriteValue( 309, "MarginEnd" );
			}
			// The reader fills the borders in the order of their flags (95), each from a
			// "DataType" block.
			writer.WriteValue( 94, CountBorders() );
			WriteBorder( writer, BorderTop, 1 );
			WriteBorder( writer, BorderInsideHorizontal, 2 );
			WriteBorder( writer, BorderBottom, 4 );
			WriteBorder( writer, BorderLeft, 8 );
			WriteBorder( writer, BorderInsideVertical, 16 );
			WriteBorder( writer, BorderRight, 32 );
			writer.WriteValue( 309, "PropEnd" );
		}

		private static void WriteBorder( DxfWriter writer, DxfTableBorder border, int flag )
		{
			if ( !border.HasData )
				return;
			writer.WriteValue( 95, flag );
			writer.WriteValue( 302, "DataType" );
			writer.WriteValue( 1, "ValueTypeStart" );
			writer.WriteValue( 90, (int)border.PropertyOverrideFlags );
			writer.WriteValue( 91, (int)border.BorderType );
			writer.WriteColor( 62, border.Color );
			writer.WriteValue( 92, (int)border.LineWeight );
			if ( border.LineType != null )
				writer.WriteObjectReference( 340, border.LineType );
			writer.WriteValue( 93, border.Visible ? 0 : 1 );
			writer.WriteValue( 40, border.DoubleLineSpacing );
			writer.WriteValue( 309, "ValueTypeEnd" );
		}

		int id_;
		string name_;
		CellType cellType_;
		CellStyleType styleType_ = CellStyleType.Cell;
		TableCellStylePropertyFlags overrideFlags_;
		TableCellStylePropertyFlags mergeFlags_;
		Color backColor_ = Color.None;
		bool isBackColorEnabled_;
		TableCellContentLayoutFlags contentLayoutFlags_ = TableCellContentLayoutFlags.Flow;
		short marginOverrideFlags_;
		readonly double[] margins_ = new double[6];
		readonly DxfTableBorder[] borders_ =
		{
			new DxfTableBorder(), new DxfTableBorder(), new DxfTableBorder(),
			new DxfTableBorder(), new DxfTableBorder(), new DxfTableBorder()
		};
	}
}
