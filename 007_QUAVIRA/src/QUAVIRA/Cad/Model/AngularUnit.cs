namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The unit of angles (AUNITS, DIMAUNIT).
	/// </summary>
	public enum AngularUnit : short
	{
		/// <summary>Decimal degrees.</summary>
		DecimalDegrees = 0,
		/// <summary>Degrees, minutes and seconds.</summary>
		DegreesMinutesSeconds = 1,
		/// <summary>Gradians.</summary>
		Gradians = 2,
		/// <summary>Radians.</summary>
		Radians = 3,
		/// <summary>Surveyor's units.</summary>
		SurveyorsUnits = 4,
	}
}
