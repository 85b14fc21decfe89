using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects.Internal;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Table geometry object.
	/// </summary>
	public partial class DxfTableGeometry : DxfObject
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "TABLEGEOMETRY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbTableGeometry";

		/// <summary>
		/// Gets or sets the number of columns.
		/// </summary>
		public int ColumnCount
		{
			get => columnCount_;
			set => columnCount_ = value;
		}

		/// <summary>
		/// Gets the rows: the geometry of each cell of the row.
		/// </summary>
		internal List<ObjectEntryList> Rows => rows_;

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
			DxfTableGeometry clone = (DxfTableGeometry)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTableGeometry();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies <paramref name="from"/> into this object.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfTableGeometry other = (DxfTableGeometry)from;
			columnCount_ = other.columnCount_;
			rows_.Clear();
			foreach ( ObjectEntryList row in other.rows_ )
			{
				ObjectEntryList copy = new ObjectEntryList( row.Count );
				foreach ( ObjectEntry entry in row )
					copy.Add( entry.Clone( cloneContext ) );
				rows_.Add( copy );
			}
		}

		int columnCount_;
		readonly List<ObjectEntryList> rows_ = new List<ObjectEntryList>();
	}
}
