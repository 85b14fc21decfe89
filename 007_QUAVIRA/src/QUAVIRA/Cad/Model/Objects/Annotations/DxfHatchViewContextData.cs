namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Hatch view context data.
	/// </summary>
	public partial class DxfHatchViewContextData : DxfHatchScaleContextData
	{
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
			DxfHatchViewContextData clone = (DxfHatchViewContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfHatchViewContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
