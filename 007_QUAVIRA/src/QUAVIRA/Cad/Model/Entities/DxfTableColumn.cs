using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A table column.
	/// </summary>
	public partial class DxfTableColumn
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
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		public double Width
		{
			get => width_;
			set => width_ = value;
		}

		DxfTableCellStyle cellStyle_;
		DxfTableCellStyle cellStyleOverrides_ = new DxfTableCellStyle();
		int customData_;
		readonly List<DxfTableCustomData> customDataCollection_ = new List<DxfTableCustomData>();
		string name_;
		double width_;
	}
}
