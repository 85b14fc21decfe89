namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Text annotation scale context data.
	/// </summary>
	public partial class DxfTextObjectContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_TEXTOBJECTCONTEXTDATA_CLASS";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbTextObjectContextData";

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
			DxfTextObjectContextData clone = (DxfTextObjectContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTextObjectContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
