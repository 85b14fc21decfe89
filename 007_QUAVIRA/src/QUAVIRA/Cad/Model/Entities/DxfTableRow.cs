using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A table row.
	/// </summary>
	public partial class DxfTableRow
	{
		/// <summary>
		/// Gets or sets the cell style.
		/// </summary>
		public DxfTableCellStyle CellStyle
		{
			get => cellStyle_;
			set => cellStyle_ = value;
		}

		/// <summary>
		/// Gets or sets the cell style overrides.
		/// </summary>
		public DxfTableCellStyle CellStyleOverrides
		{
			get => cellStyleOverrides_;
			set => cellStyleOverrides_ = value;
		}

		/// <summary>
		/// Gets the cells.
		/// </summary>
		public List<DxfTableCell> Cells
		{
			get => cells_;
		}

		/// <summary>
		/// Gets or sets the custom data.
		/// </summary>
		public int CustomData
		{
			get => customData_;
			set => customData_ = value;
		}

		/// <summary>
		/// Gets the custom data collection.
		/// </summary>
		public List<DxfTableCustomData> CustomDataCollection
		{
			get => customDataCollection_;
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		public double Height
		{
			get => height_;
			set => height_ = value;
		}

		DxfTableCellStyle cellStyle_;
		DxfTableCellStyle cellStyleOverrides_ = new DxfTableCellStyle();
		readonly List<DxfTableCell> cells_ = new List<DxfTableCell>();
		int customData_;
		readonly List<DxfTableCustomData> customDataCollection_ = new List<DxfTableCustomData>();
		double height_;
	}
}
