using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Selects the drawn entities that a point or a rectangle hits.
	/// </summary>
	public interface IEntitySelection
	{
		/// <summary>
		/// The selected entities, with where they were drawn.
		/// </summary>
		List<RenderedEntityInfo> SelectedEntities { get; }

		/// <summary>
		/// Selects what lies at <paramref name="p0Wcs"/> (or between it and
		/// <paramref name="p1Wcs"/>) as <paramref name="selectionUpdateOperation"/> says.
		/// </summary>
		void UpdateSelection( Point3D p0Wcs, Point3D p1Wcs, bool clearCurrentSelection, SelectionUpdateOperation selectionUpdateOperation );
	}
}
