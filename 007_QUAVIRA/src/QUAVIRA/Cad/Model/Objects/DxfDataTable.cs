namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A data table kept in a dictionary of the drawing.
	/// </summary>
	public class DxfDataTable : DxfObject
	{
		/// <summary>
		/// Initializes a data table.
		/// </summary>
		public DxfDataTable()
		{
		}

		/// <summary>Returns "DATATABLE".</summary>
		public override string ObjectType
		{
			get { return "DATATABLE"; }
		}

		/// <summary>Returns "AcDbDataTable".</summary>
		public override string AcClass
		{
			get { return "AcDbDataTable"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this object in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfDataTable clone = (DxfDataTable)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfDataTable();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

	}
}
