namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Normal option of a loft.
	/// </summary>
	public enum NormalOption
	{
		/// <summary>No normal.</summary>
		NoNormal = 0,
		/// <summary>First normal.</summary>
		FirstNormal = 1,
		/// <summary>Last normal.</summary>
		LastNormal = 2,
		/// <summary>Ends normal.</summary>
		EndsNormal = 3,
		/// <summary>All normal.</summary>
		AllNormal = 4,
		/// <summary>Use draft angles.</summary>
		UseDraftAngles = 5
	}
}
