namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Hatch annotation scale context data.
	/// </summary>
	public partial class DxfHatchScaleContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_HATCHSCALECONTEXTDATA_CLASS";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbHatchScaleContextData";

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
			DxfHatchScaleContextData clone = (DxfHatchScaleContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfHatchScaleContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
