namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Keeps a dynamic block from being purged: representation data with no fields of its own,
	/// as the DWG reader and writer treat it.
	/// </summary>
	public partial class DxfBlockPurgePreventer : DxfBlockRepresentationData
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
			DxfBlockPurgePreventer clone = (DxfBlockPurgePreventer)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockPurgePreventer();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}
