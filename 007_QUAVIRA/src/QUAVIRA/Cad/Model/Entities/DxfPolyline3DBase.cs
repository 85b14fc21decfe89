namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of the 3D polylines.
	/// </summary>
	public abstract partial class DxfPolyline3DBase : DxfPolylineBase
	{
		/// <summary>
		/// Whether the last vertex joins the first (the closed flag of <see cref="DxfPolylineBase.Flags"/>).
		/// </summary>
		public bool Closed
		{
			get => ( Flags & PolylineFlags.Closed ) != 0;
			set => Flags = value ? Flags | PolylineFlags.Closed : Flags & ~PolylineFlags.Closed;
		}
	}
}
