namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 2D polyline entity.
	/// </summary>
	public partial class DxfPolyline2D : DxfPolyline2DBase
	{
		/// <summary>
		/// Gets the vertices.
		/// </summary>
		public DxfVertex2DCollection Vertices
		{
			get => vertices_;
		}

		readonly DxfVertex2DCollection vertices_ = new DxfVertex2DCollection();
	}
}
