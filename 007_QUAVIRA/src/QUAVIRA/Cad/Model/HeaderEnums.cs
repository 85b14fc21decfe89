using System;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The direction in which angles grow ($ANGDIR).
	/// </summary>
	public enum AngularDirection : short
	{
		CounterClockwise = 0,
		Clockwise = 1,
	}

	/// <summary>
	/// Which attributes are shown ($ATTMODE).
	/// </summary>
	public enum AttributeVisibility : short
	{
		None = 0,
		Normal = 1,
		All = 2,
	}

	/// <summary>
	/// How new dimensions relate to the geometry they measure ($DIMASSOC).
	/// </summary>
	public enum DimensionAssociativity : byte
	{
		NoAssociation = 0,
		NonAssociative = 1,
		Associative = 2,
	}

	/// <summary>
	/// The unit of inserted blocks and images ($INSUNITS).
	/// </summary>
	public enum DrawingUnits : short
	{
		Unitless = 0,
		Inches = 1,
		Feet = 2,
		Miles = 3,
		Millimeters = 4,
		Centimeters = 5,
		Meters = 6,
		Kilometers = 7,
		Microinches = 8,
		Mils = 9,
		Yards = 10,
		Angstroms = 11,
		Nanometers = 12,
		Microns = 13,
		Decimeters = 14,
		Decameters = 15,
		Hectometers = 16,
		Gigameters = 17,
		AstronomicalUnits = 18,
		LightYears = 19,
		Parsecs = 20,
	}

	/// <summary>
	/// The ends of wide lines ($ENDCAPS).
	/// </summary>
	public enum EndCaps : byte
	{
		None = 0,
		Round = 1,
		Angle = 2,
		Square = 3,
	}

	/// <summary>
	/// The running object snaps ($OSMODE).
	/// </summary>
	[Flags]
	public enum ObjectSnapMode : ushort
	{
		None = 0,
		Endpoint = 1,
		Midpoint = 2,
		Center = 4,
		Node = 8,
		Quadrant = 16,
		Intersection = 32,
		Insertion = 64,
		Perpendicular = 128,
		Tangent = 256,
		Nearest = 512,
		ApparentIntersection = 2048,
		Extension = 4096,
		Parallel = 8192,
		Disabled = 16384,
	}

	/// <summary>
	/// The operations that follow the draw order of the entities ($SORTENTS).
	/// </summary>
	[Flags]
	public enum ObjectSortingFlags : byte
	{
		None = 0,
		ObjectSelection = 1,
		ObjectSnap = 2,
		Redraw = 4,
		Slide = 8,
		Regeneration = 16,
		Plotting = 32,
		PostScript = 64,
	}

	/// <summary>
	/// A line pattern given by number, as for hidden and clip lines ($OBSLTYPE, $XCLIPFRAME).
	/// </summary>
	public enum SimpleLineType : byte
	{
		Off = 0,
		Solid = 1,
		Dashed = 2,
		Dotted = 3,
		ShortDash = 4,
		MediumDash = 5,
		LongDash = 6,
		DoubleShortDash = 7,
		DoubleMediumDash = 8,
		DoubleLongDash = 9,
		MediumLongDash = 10,
		SparseDot = 11,
	}
}
