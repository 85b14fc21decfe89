namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The unit of the drawing or of a block, in which inserted drawings and blocks are scaled
	/// (header variable $INSUNITS, DXF group code 70 of a block record).
	/// </summary>
	public enum DrawingUnits : short
	{
		/// <summary>No unit.</summary>
		Unitless = 0,
		/// <summary>Inches.</summary>
		Inches = 1,
		/// <summary>Feet.</summary>
		Feet = 2,
		/// <summary>Miles.</summary>
		Miles = 3,
		/// <summary>Millimeters.</summary>
		Millimeters = 4,
		/// <summary>Centimeters.</summary>
		Centimeters = 5,
		/// <summary>Meters.</summary>
		Meters = 6,
		/// <summary>Kilometers.</summary>
		Kilometers = 7,
		/// <summary>Microinches.</summary>
		Microinches = 8,
		/// <summary>Mils.</summary>
		Mils = 9,
		/// <summary>Yards.</summary>
		Yards = 10,
		/// <summary>Angstroms.</summary>
		Angstroms = 11,
		/// <summary>Nanometers.</summary>
		Nanometers = 12,
		/// <summary>Microns.</summary>
		Microns = 13,
		/// <summary>Decimeters.</summary>
		Decimeters = 14,
		/// <summary>Decameters.</summary>
		Decameters = 15,
		/// <summary>Hectometers.</summary>
		Hectometers = 16,
		/// <summary>Gigameters.</summary>
		Gigameters = 17,
		/// <summary>Astronomical units.</summary>
		AstronomicalUnits = 18,
		/// <summary>Light years.</summary>
		LightYears = 19,
		/// <summary>Parsecs.</summary>
		Parsecs = 20,
	}
}
