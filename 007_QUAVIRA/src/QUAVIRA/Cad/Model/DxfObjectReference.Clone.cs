namespace QUAVIRA.Cad.Model
{
	public partial class DxfObjectReference : IGraphCloneable
	{
		/// <summary>
		/// The reference to the object's clone in the context, or to the object itself where the
		/// clone stays in its model (see <see cref="CloneContext.CloneReference"/>).
		/// </summary>
		public IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfHandledObject value = value_ as DxfHandledObject;
			return value == null ? this : GetReference( cloneContext.CloneReference( value ) );
		}
	}
}
