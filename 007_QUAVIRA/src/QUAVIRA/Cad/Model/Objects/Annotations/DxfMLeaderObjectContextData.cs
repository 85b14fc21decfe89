namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Multileader annotation scale context data.
	/// </summary>
	public partial class DxfMLeaderObjectContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_MLEADEROBJECTCONTEXTDATA_CLASS";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbMLeaderObjectContextData";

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
			DxfMLeaderObjectContextData clone = (DxfMLeaderObjectContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMLeaderObjectContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
