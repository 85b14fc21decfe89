using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Linked table data object: rows and columns.
	/// </summary>
	public partial class DxfLinkedTableData : DxfLinkedData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "LINKEDTABLEDATA";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbLinkedTableData";

		/// <summary>
		/// Gets the columns.
		/// </summary>
		public List<DxfTableColumn> Columns
		{
			get => columns_;
		}

		/// <summary>
		/// Gets the rows.
		/// </summary>
		public List<DxfTableRow> Rows
		{
			get => rows_;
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
			DxfLinkedTableData clone = (DxfLinkedTableData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLinkedTableData();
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
			DxfLinkedTableData other = (DxfLinkedTableData)from;
			columns_.Clear();
			columns_.AddRange( other.columns_ );
			rows_.Clear();
			rows_.AddRange( other.rows_ );
		}

		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int ColumnCount => columns_.Count;

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		public int RowCount => rows_.Count;

		readonly List<DxfTableColumn> columns_ = new List<DxfTableColumn>();
		readonly List<DxfTableRow> rows_ = new List<DxfTableRow>();
	}
}
