using System.Collections.Generic;

namespace QUAVIRA.Cad.Drawing.Surface
{
	/// <summary>
	/// The primitives (points, segments, polylines, triangles, quads) of a graphic element, in
	/// the order they were drawn.
	/// </summary>
	public class Geometry : List<IPrimitive>
	{
	}

	/// <summary>
	/// A primitive of a surface geometry.
	/// </summary>
	public interface IPrimitive
	{
	}
}
