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
	}
}
