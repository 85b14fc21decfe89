namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The header variables of a drawing, each a plain property with the value a new drawing
	/// has.
	/// </summary>
	public partial class DxfHeader
	{
		private readonly DxfModel model_;

		/// <summary>
		/// The header of the given model.
		/// </summary>
		public DxfHeader( DxfModel model )
		{
			model_ = model;
		}

		/// <summary>
		/// The version of the drawing's format ($ACADVER).
		/// </summary>
		public DxfVersion AcadVersion { get; set; } = DxfVersion.Dxf15;

		/// <summary>
		/// The next free handle ($HANDSEED).
		/// </summary>
		public ulong HandleSeed { get; set; } = 1;
	}
}
