using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.Surface
{
	/// <summary>
	/// A graphic element of one colour; an entity drawing several colours links one node per
	/// colour.
	/// </summary>
	public class GraphicElement1Node
	{
		public GraphicElement1Node( ArgbColor color )
		{
			color_ = color;
		}

		/// <summary>
		/// The colour of the geometry.
		/// </summary>
		public ArgbColor Color
		{
			get { return color_; }
		}

		/// <summary>
		/// The geometry drawn in the colour.
		/// </summary>
		public Geometry Geometry
		{
			get { return geometry_; }
		}

		/// <summary>
		/// The node of the next colour, or null.
		/// </summary>
		public GraphicElement1Node Next
		{
			get { return next_; }
			set { next_ = value; }
		}

		private readonly ArgbColor color_;
		private readonly Geometry geometry_ = new Geometry();
		private GraphicElement1Node next_;
	}
}
