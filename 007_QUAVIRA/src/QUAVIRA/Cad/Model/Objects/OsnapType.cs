namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Object snap type of an object snap point reference.
	/// </summary>
	public enum OsnapType
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>End point.</summary>
		EndPoint = 1,
		/// <summary>Mid point.</summary>
		MidPoint = 2,
		/// <summary>Center.</summary>
		Center = 3,
		/// <summary>Node.</summary>
		Node = 4,
		/// <summary>Quadrant.</summary>
		Quadrant = 5,
		/// <summary>Intersection.</summary>
		Intersection = 6,
		/// <summary>Insertion.</summary>
		Insertion = 7,
		/// <summary>Perpendicular.</summary>
		Perpendicular = 8,
		/// <summary>Tangent.</summary>
		Tangent = 9,
		/// <summary>Nearest.</summary>
		Nearest = 10,
		/// <summary>Apparent intersection.</summary>
		ApparentIntersection = 11,
		/// <summary>Parallel.</summary>
		Parallel = 12,
		/// <summary>Start point.</summary>
		StartPoint = 13
	}
}
