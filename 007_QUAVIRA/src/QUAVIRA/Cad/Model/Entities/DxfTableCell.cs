using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Internal;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A table cell.
	/// </summary>
	public partial class DxfTableCell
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
		/// Gets the contents.
		/// </summary>
		public List<DxfTableCellContent> Contents
		{
			get => contents_;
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
		/// Gets or sets the first geometry value.
		/// </summary>
		public int FirstGeometryValue
		{
			get => firstGeometryValue_;
			set => firstGeometryValue_ = value;
		}

		/// <summary>
		/// Gets or sets the geometry count.
		/// </summary>
		public int GeometryCount
		{
			get => geometryCount_;
			set => geometryCount_ = value;
		}

		/// <summary>
		/// Gets or sets the object the cell's geometry refers to.
		/// </summary>
		public DxfHandledObject GeometryObject
		{
			get => geometryObject_;
			set => geometryObject_ = value;
		}

		/// <summary>
		/// Gets or sets the geometry data (where the content lies in the cell).
		/// </summary>
		internal CellExtensionData GeometryData
		{
			get => geometryData_;
			set => geometryData_ = value;
		}

		/// <summary>
		/// Gets or sets the geometry flags.
		/// </summary>
		public int GeometryFlags
		{
			get => geometryFlags_;
			set => geometryFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the geometry height.
		/// </summary>
		public double GeometryHeight
		{
			get => geometryHeight_;
			set => geometryHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the geometry width.
		/// </summary>
		public double GeometryWidth
		{
			get => geometryWidth_;
			set => geometryWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the has geometry.
		/// </summary>
		public int HasGeometry
		{
			get => hasGeometry_;
			set => hasGeometry_ = value;
		}

		/// <summary>
		/// Gets or sets the linked data flag.
		/// </summary>
		public int LinkedDataFlag
		{
			get => linkedDataFlag_;
			set => linkedDataFlag_ = value;
		}

		/// <summary>
		/// Gets or sets the second geometry value.
		/// </summary>
		public int SecondGeometryValue
		{
			get => secondGeometryValue_;
			set => secondGeometryValue_ = value;
		}

		/// <summary>
		/// Gets or sets the state flags.
		/// </summary>
		public TableCellStateFlags StateFlags
		{
			get => stateFlags_;
			set => stateFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the tool tip.
		/// </summary>
		public string ToolTip
		{
			get => toolTip_;
			set => toolTip_ = value;
		}

		DxfTableCellStyle cellStyle_;
		DxfTableCellStyle cellStyleOverrides_ = new DxfTableCellStyle();
		readonly List<DxfTableCellContent> contents_ = new List<DxfTableCellContent>();
		int customData_;
		readonly List<DxfTableCustomData> customDataCollection_ = new List<DxfTableCustomData>();
		int firstGeometryValue_;
		int geometryCount_;
		CellExtensionData geometryData_;
		DxfHandledObject geometryObject_;
		int geometryFlags_;
		double geometryHeight_;
		double geometryWidth_;
		int hasGeometry_;
		int linkedDataFlag_;
		int secondGeometryValue_;
		TableCellStateFlags stateFlags_;
		string toolTip_;
	}
}
