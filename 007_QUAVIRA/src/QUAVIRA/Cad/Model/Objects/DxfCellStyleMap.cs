using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The cell styles of a table style.
	/// </summary>
	public partial class DxfCellStyleMap : DxfObject
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "CELLSTYLEMAP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbCellStyleMap";

		/// <summary>
		/// Gets the cell styles.
		/// </summary>
		public DxfTableStyle.CellStyleCollection CellStyles
		{
			get => cellStyles_;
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
			DxfCellStyleMap clone = (DxfCellStyleMap)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfCellStyleMap();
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
			DxfCellStyleMap other = (DxfCellStyleMap)from;
			cellStyles_.Clear();
			cellStyles_.AddRange( other.cellStyles_ );
		}

		readonly DxfTableStyle.CellStyleCollection cellStyles_ = new DxfTableStyle.CellStyleCollection();
	}
}
