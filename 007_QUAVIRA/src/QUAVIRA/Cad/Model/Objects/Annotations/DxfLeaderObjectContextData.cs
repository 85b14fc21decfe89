namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Leader annotation scale context data.
	/// </summary>
	public partial class DxfLeaderObjectContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_LEADEROBJECTCONTEXTDATA_CLASS";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbLeaderObjectContextData";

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
			DxfLeaderObjectContextData clone = (DxfLeaderObjectContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLeaderObjectContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
