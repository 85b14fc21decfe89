using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// The clipping in force while a <see cref="ClippedDrawable"/> clips its content: its clipper,
	/// in the coordinate system at the depth where the clip began, and the transforms from the
	/// deeper coordinate systems to that one.
	/// </summary>
	internal class ClipScope : CoordSystemContext
	{
		public ClipScope( ClippedDrawable clipSquareClipper, Matrix4D ocsToClipCs, int clipCsDepth )
			: base( ocsToClipCs, clipCsDepth )
		{
			clipSquareClipper_ = clipSquareClipper;
		}

		/// <summary>
		/// The drawable whose clipper this scope applies.
		/// </summary>
		public ClippedDrawable ClipSquareClipper
		{
			get { return clipSquareClipper_; }
		}

		/// <summary>
		/// The clipper, in the coordinates of the clip's coordinate system.
		/// </summary>
		public IClipper3D Clipper
		{
			get { return clipSquareClipper_.Clipper; }
		}

		private readonly ClippedDrawable clipSquareClipper_;
	}
}
