namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// When a field is evaluated (DXF group code 91 of a field).
	/// </summary>
	[System.Flags]
	public enum FieldEvaluationOptionFlags
	{
		/// <summary>Never.</summary>
		Never = 0,
		/// <summary>When the drawing is opened.</summary>
		OnOpen = 1,
		/// <summary>When the drawing is saved.</summary>
		OnSave = 2,
		/// <summary>When the drawing is plotted.</summary>
		OnPlot = 4,
		/// <summary>When the drawing is packed for transmission.</summary>
		OnEtransmit = 8,
		/// <summary>When the drawing is regenerated.</summary>
		OnRegen = 16,
		/// <summary>On demand.</summary>
		OnDemand = 32,
	}
}
