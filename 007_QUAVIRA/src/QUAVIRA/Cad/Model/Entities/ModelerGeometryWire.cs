using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A wire of a modeler geometry entity: a polyline the ACIS body shows, with its colour and
	/// an optional transform.
	/// </summary>
	public class Wire
	{
		/// <summary>The kind of wire.</summary>
		public byte Type { get; set; }

		/// <summary>The selection marker.</summary>
		public int SelectionMarker { get; set; }

		/// <summary>The colour.</summary>
		public EntityColor Color { get; set; }

		/// <summary>The index of the ACIS entity the wire comes from.</summary>
		public int AcisIndex { get; set; }

		/// <summary>The points.</summary>
		public List<Point3D> Points { get; } = new List<Point3D>();

		/// <summary>The transform of the points, or null.</summary>
		public WireTransform Transform { get; set; }
	}

	/// <summary>
	/// The transform of a wire: axes, translation and scale, and what it does.
	/// </summary>
	public class WireTransform
	{
		/// <summary>The X axis.</summary>
		public Vector3D XAxis { get; set; }

		/// <summary>The Y axis.</summary>
		public Vector3D YAxis { get; set; }

		/// <summary>The Z axis.</summary>
		public Vector3D ZAxis { get; set; }

		/// <summary>The translation.</summary>
		public Vector3D Translation { get; set; }

		/// <summary>The scale.</summary>
		public double Scale { get; set; }

		/// <summary>Whether it rotates.</summary>
		public bool HasRotation { get; set; }

		/// <summary>Whether it mirrors.</summary>
		public bool HasReflection { get; set; }

		/// <summary>Whether it shears.</summary>
		public bool HasShear { get; set; }
	}

	/// <summary>
	/// The outline of a modeler geometry entity seen from a viewport: the view and its wires.
	/// </summary>
	public class Silhouette
	{
		/// <summary>The viewport's id.</summary>
		public long ViewportId { get; set; }

		/// <summary>The viewport's target.</summary>
		public Point3D ViewportTarget { get; set; }

		/// <summary>The direction from the target to the camera.</summary>
		public Vector3D ViewportDirectionFromTarget { get; set; }

		/// <summary>The viewport's up direction.</summary>
		public Vector3D ViewportUpDirection { get; set; }

		/// <summary>Whether the viewport shows perspective.</summary>
		public bool ViewportPerspectiveMode { get; set; }

		/// <summary>The wires of the outline.</summary>
		public List<Wire> Wires { get; } = new List<Wire>();
	}
}
