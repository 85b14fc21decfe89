namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Block reference annotation scale context data.
	/// </summary>
	public partial class DxfBlockReferenceObjectContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_BLKREFOBJECTCONTEXTDATA_CLASS";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlkrefObjectContextData";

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
			DxfBlockReferenceObjectContextData clone = (DxfBlockReferenceObjectContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockReferenceObjectContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
