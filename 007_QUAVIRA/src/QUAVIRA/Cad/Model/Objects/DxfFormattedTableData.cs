using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Formatted table data object: adds cell styles and merged ranges.
	/// </summary>
	public partial class DxfFormattedTableData : DxfLinkedTableData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "FORMATTEDTABLEDATA";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbFormattedTableData";

		/// <summary>
		/// Gets or sets the cell style overrides.
		/// </summary>
		public DxfTableCellStyle CellStyleOverrides
		{
			get => cellStyleOverrides_;
			set => cellStyleOverrides_ = value;
		}

		/// <summary>
		/// Gets the merged cell ranges.
		/// </summary>
		public List<DxfTableCellRange> MergedCellRanges
		{
			get => mergedCellRanges_;
		}

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfFormattedTableData clone = (DxfFormattedTableData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfFormattedTableData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfFormattedTableData other = (DxfFormattedTableData)from;
			cellStyleOverrides_ = other.cellStyleOverrides_.Clone( cloneContext );
			mergedCellRanges_.Clear();
			mergedCellRanges_.AddRange( other.mergedCellRanges_ );
		}

		DxfTableCellStyle cellStyleOverrides_ = new DxfTableCellStyle();
		readonly List<DxfTableCellRange> mergedCellRanges_ = new List<DxfTableCellRange>();
	}
}
