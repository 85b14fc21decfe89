using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Table entity: a block reference whose block shows the table's cells. From AutoCAD 2008 on
	/// (after AC1021) the cells are kept in <see cref="TableContent"/>, with the break data; the
	/// older files keep them in the flat form of <see cref="TableData"/>.
	/// </summary>
	public partial class DxfTable : DxfInsertBase
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "ACAD_TABLE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbTable";

		/// <summary>
		/// Whether <paramref name="model"/>'s version holds tables (AutoCAD 2005, AC1018, on).
		/// </summary>
		public static bool CanWriteToTarget( DxfModel model )
		{
			return model.Header.AcadVersion >= DxfVersion.Dxf18;
		}

		/// <summary>
		/// Gets or sets the table's data version.
		/// </summary>
		public byte Version
		{
			get => version_;
			set => version_ = value;
		}

		/// <summary>
		/// Gets or sets the table's id.
		/// </summary>
		public int UniqueId
		{
			get => uniqueId_;
			set => uniqueId_ = value;
		}

		/// <summary>
		/// Gets or sets the override flags (AutoCAD 2010 on).
		/// </summary>
		public int OverrideFlags
		{
			get => overrideFlags_;
			set => overrideFlags_ = value;
		}

		/// <summary>
		/// Gets or sets whether the title row is suppressed (AutoCAD 2008 and 2009).
		/// </summary>
		public bool IsTitleSuppressed
		{
			get => isTitleSuppressed_;
			set => isTitleSuppressed_ = value;
		}

		/// <summary>
		/// Gets or sets the table's content (AutoCAD 2008 on).
		/// </summary>
		public DxfTableContent TableContent
		{
			get => tableContent_;
			set => tableContent_ = value;
		}

		/// <summary>
		/// Gets or sets the table in the form of the older files (up to AutoCAD 2007), which the
		/// DXF writer writes too.
		/// </summary>
		internal TableEntity TableData
		{
			get => tableData_;
			set => tableData_ = value;
		}

		/// <summary>
		/// Gets or sets how the colours of border cells are chosen.
		/// </summary>
		public short BorderCellColorMethod
		{
			get => borderCellColorMethod_;
			set => borderCellColorMethod_ = value;
		}

		/// <summary>
		/// Gets or sets the direction of the table's rows.
		/// </summary>
		public Vector3D HorizontalDirection
		{
			get => horizontalDirection_;
			set => horizontalDirection_ = value;
		}

		/// <summary>
		/// Gets how the table breaks into parts.
		/// </summary>
		public DxfTableBreakData BreakData => breakData_;

		/// <summary>
		/// Gets or sets the object the table starts from (the reader sets what the handle it read
		/// resolves to).
		/// </summary>
		public DxfHandledObject StartBlock
		{
			get => startBlock_;
			set => startBlock_ = value;
		}

		/// <summary>
		/// Gets the table's style.
		/// </summary>
		public DxfTableStyle TableStyle
		{
			get
			{
				if ( tableContent_ != null && tableContent_.TableStyle != null )
					return tableContent_.TableStyle;
				return tableData_ == null ? null : tableData_.TableStyle;
			}
		}

		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				if ( tableData_ != null )
					return tableData_.ColumnCount;
				return tableContent_ == null ? 0 : tableContent_.ColumnCount;
			}
		}

		/// <summary>
		/// The rotation of content <paramref name="content"/> of the cell (-1: of the cell) as
		/// its formats set it, in radians; 0 when none does.
		/// </summary>
		public double GetRotation( int row, int column, int content )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.Rotation );
			return format == null ? 0.0 : format.Rotation;
		}

		/// <summary>
		/// The block scale of content <paramref name="content"/> of the cell (-1: of the cell);
		/// 1 when no format sets it.
		/// </summary>
		public double GetBlockScale( int row, int column, int content )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.BlockScale );
			return format == null ? 1.0 : format.BlockScale;
		}

		/// <summary>
		/// Whether the block of content <paramref name="content"/> of the cell (-1: of the cell)
		/// is scaled to fit the cell; true when no format says.
		/// </summary>
		public bool GetAutoScale( int row, int column, int content )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.AutoScale );
			return format == null || format.AutoScale;
		}

		/// <summary>
		/// The rotation of the content that the cell's own formats set, or null when they leave
		/// it to <paramref name="cellStyle"/> (or set the same).
		/// </summary>
		public double? GetRotation( int row, int column, int content, DxfTableCellStyle cellStyle )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.Rotation );
			if ( format == null || ( cellStyle != null && cellStyle.Rotation == format.Rotation ) )
				return null;
			return format.Rotation;
		}

		/// <summary>
		/// The text style the cell's own formats set, or null when they leave it to
		/// <paramref name="cellStyle"/> (or set the same).
		/// </summary>
		public DxfTextStyle GetTextStyle( int row, int column, int content, DxfTableCellStyle cellStyle )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.TextStyle );
			if ( format == null || ( cellStyle != null && cellStyle.TextStyle == format.TextStyle ) )
				return null;
			return format.TextStyle;
		}

		/// <summary>
		/// The text height the cell's own formats set, or null when they leave it to
		/// <paramref name="cellStyle"/> (or set the same).
		/// </summary>
		public double? GetTextHeight( int row, int column, int content, DxfTableCellStyle cellStyle )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.TextHeight );
			if ( format == null || ( cellStyle != null && cellStyle.TextHeight == format.TextHeight ) )
				return null;
			return format.TextHeight;
		}

		/// <summary>
		/// The content colour the cell's own formats set, or null when they leave it to
		/// <paramref name="cellStyle"/> (or set the same).
		/// </summary>
		public Color? GetContentColor( int row, int column, int content, DxfTableCellStyle cellStyle )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.ContentColor );
			if ( format == null || ( cellStyle != null && cellStyle.ContentColor == format.ContentColor ) )
				return null;
			return format.ContentColor;
		}

		/// <summary>
		/// The alignment the cell's own formats set, or null when they leave it to
		/// <paramref name="cellStyle"/> (or set the same).
		/// </summary>
		public CellAlignment? GetAlignment( int row, int column, int content, DxfTableCellStyle cellStyle )
		{
			DxfContentFormat format = FindFormat( row, column, content, null, TableCellStylePropertyFlags.Alignment );
			if ( format == null || ( cellStyle != null && cellStyle.CellAlignment == format.CellAlignment ) )
				return null;
			return format.CellAlignment;
		}

		/// <summary>
		/// The background colour the cell's own styles set, or null when none does.
		/// </summary>
		public Color? GetBackColor( int row, int column )
		{
			foreach ( DxfTableCellStyle style in GetCellStyles( row, column ) )
			{
				if ( ( style.OverrideFlags & TableCellStylePropertyFlags.BackgroundColor ) != 0 )
					return style.BackColor;
			}
			return null;
		}

		/// <summary>
		/// The first format of content <paramref name="content"/> of the cell, then of the cell,
		/// its row, its column and the table, that overrides <paramref name="property"/>; null
		/// when none does.
		/// </summary>
		private DxfContentFormat FindFormat( int row, int column, int content, DxfTableCellStyle fallback, TableCellStylePropertyFlags property )
		{
			DxfTableCell cell = GetCell( row, column );
			if ( cell != null && content >= 0 && content < cell.Contents.Count )
			{
				DxfContentFormat format = cell.Contents[content].Format;
				if ( format != null && format.HasData && format.IsOverridden( property ) )
					return format;
			}
			foreach ( DxfTableCellStyle style in GetCellStyles( row, column ) )
			{
				if ( style.IsOverridden( property ) )
					return style;
			}
			return fallback;
		}

		/// <summary>
		/// The override styles of the cell, its row, its column and the table, in this order.
		/// </summary>
		private IEnumerable<DxfTableCellStyle> GetCellStyles( int row, int column )
		{
			if ( tableContent_ == null )
				yield break;
			DxfTableCell cell = GetCell( row, column );
			if ( cell != null && cell.CellStyleOverrides != null )
				yield return cell.CellStyleOverrides;
			if ( row >= 0 && row < tableContent_.Rows.Count && tableContent_.Rows[row].CellStyleOverrides != null )
				yield return tableContent_.Rows[row].CellStyleOverrides;
			if ( column >= 0 && column < tableContent_.Columns.Count && tableContent_.Columns[column].CellStyleOverrides != null )
				yield return tableContent_.Columns[column].CellStyleOverrides;
			if ( tableContent_.CellStyleOverrides != null )
				yield return tableContent_.CellStyleOverrides;
		}

		private DxfTableCell GetCell( int row, int column )
		{
			if ( tableContent_ == null || row < 0 || row >= tableContent_.Rows.Count )
				return null;
			List<DxfTableCell> cells = tableContent_.Rows[row].Cells;
			return column >= 0 && column < cells.Count ? cells[column] : null;
		}

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this entity.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfTable clone = (DxfTable)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTable();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies <paramref name="from"/> into this table.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfTable other = (DxfTable)from;
			version_ = other.version_;
			uniqueId_ = other.uniqueId_;
			overrideFlags_ = other.overrideFlags_;
			isTitleSuppressed_ = other.isTitleSuppressed_;
			tableContent_ = other.tableContent_ == null ? null : (DxfTableContent)other.tableContent_.Clone( cloneContext );
			tableData_ = other.tableData_ == null ? null : (TableEntity)other.tableData_.Clone( cloneContext );
			borderCellColorMethod_ = other.borderCellColorMethod_;
			horizontalDirection_ = other.horizontalDirection_;
			breakData_.CopyFrom( other.breakData_ );
			startBlock_ = other.startBlock_ == null ? null : cloneContext.GetExistingClone( other.startBlock_ ) as DxfHandledObject ?? other.startBlock_;
		}

		byte version_;
		int uniqueId_;
		int overrideFlags_;
		bool isTitleSuppressed_;
		DxfTableContent tableContent_;
		TableEntity tableData_;
		short borderCellColorMethod_;
		Vector3D horizontalDirection_ = Vector3D.XAxis;
		readonly DxfTableBreakData breakData_ = new DxfTableBreakData();
		DxfHandledObject startBlock_;
	}
}
