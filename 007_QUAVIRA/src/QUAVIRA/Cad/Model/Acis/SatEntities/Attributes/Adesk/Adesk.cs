/*
 * Reads and writes the fields of the Adesk family of SAT attributes: a color index, a 64-bit
 * material value split into two ints, a material mapper with projection, wrap, filter and a 4x4
 * matrix, spline fit data, and a 32-bit color. Each ReadFields calls the base first and then reads
 * its own fields in a fixed order. The matching WriteFields writes them in that same order, so the
 * two must change together. GetTag returns each class's own constant whatever the version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Adesk {
/// <summary>
/// Adds no fields, so every subclass's own fields follow directly after those handled by
/// SatAttribute.
/// </summary>
public class SatAdeskAttribute : SatAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public const string TagName = "adesk-attrib";
}
public class SatAdeskColorAttribute : SatAdeskAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	/// <summary>
	/// The new modifier hides the base constant, and GetTag is overridden as well so this class
	/// reports its own tag instead of the base one.
	/// </summary>
	public new const string TagName = "color-adesk-attrib";
	private int index;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		index = sat.ReadInt();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteInt( index );
	}
}
public class SatAdeskMaterialAttribute : SatAdeskAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "materialadesk-attrib";
	/// <summary>
	/// Kept as one 64-bit value but stored in the stream as two ints, low word first.
	/// </summary>
	private UInt64 materialEntity;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// The low word goes through UInt32 so that a negative Int32 does not sign-extend into the
		// high half; the high half is shifted by 32 and only its low 32 bits survive the shift's
		// overflow.
		UInt64 low = ( UInt32 )sat.ReadInt();
		UInt64 high = ( UInt64 )sat.ReadInt();
		// Example: a low int of -1 becomes 0xFFFFFFFF and a high int of 1 becomes 0x1_0000_0000
		// after the shift, giving 0x1_FFFF_FFFF.
		materialEntity =
			( high << 32 ) + low;
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		// The casts keep only the low 32 bits in the default unchecked context, reversing the
		// read: 0x1_FFFF_FFFF writes -1 and then 1.
		sat.WriteInt( ( Int32 )materialEntity );
		sat.WriteInt( ( Int32 )( materialEntity >> 32 ) );
	}
}
public class SatAdeskMaterialMapperAttribute : SatAdeskAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "materialmapper-adesk-attrib";
	private Matrix4D mapping;
	/// <summary>
	/// These enums are stored as their int values; the cast on read accepts any int, so a value
	/// outside the listed members is kept and written back unchanged.
	/// </summary>
	private enum MapperProjection {
		Planar,
		Cylindrical,
		Spherical,
		Box,
		Unknown
	}
	private enum MapperWrap {
		Clamp,
		Repeat,
		Mirror,
		Border,
		None
	}
	private enum MapperFilter {
		Nearest,
		Linear,
		Bilinear,
		Trilinear
	}
	private MapperProjection projection;
	private MapperWrap wrap;
	private MapperFilter filter;

	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		projection = ( MapperProjection )sat.ReadInt();
		wrap = ( MapperWrap )sat.ReadInt();
		filter = ( MapperFilter )sat.ReadInt();
		// The matrix follows the three enums and is read row by row, M00 to M03 first; WriteFields
		// repeats exactly this order.
		mapping.M00 = sat.ReadDouble();
		mapping.M01 = sat.ReadDouble();
		mapping.M02 = sat.ReadDouble();
		mapping.M03 = sat.ReadDouble();
		mapping.M10 = sat.ReadDouble();
		mapping.M11 = sat.ReadDouble();
		mapping.M12 = sat.ReadDouble();
		mapping.M13 = sat.ReadDouble();
		mapping.M20 = sat.ReadDouble();
		mapping.M21 = sat.ReadDouble();
		mapping.M22 = sat.ReadDouble();
		mapping.M23 = sat.ReadDouble();
		mapping.M30 = sat.ReadDouble();
		mapping.M31 = sat.ReadDouble();
		mapping.M32 = sat.ReadDouble();
		mapping.M33 = sat.ReadDouble();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteInt( ( int )projection );
		sat.WriteInt( ( int )wrap );
		sat.WriteInt( ( int )filter );
		sat.WriteDouble( mapping.M00 );
		sat.WriteDouble( mapping.M01 );
		sat.WriteDouble( mapping.M02 );
		sat.WriteDouble( mapping.M03 );
		sat.WriteDouble( mapping.M10 );
		sat.WriteDouble( mapping.M11 );
		sat.WriteDouble( mapping.M12 );
		sat.WriteDouble( mapping.M13 );
		sat.WriteDouble( mapping.M20 );
		sat.WriteDouble( mapping.M21 );
		sat.WriteDouble( mapping.M22 );
		sat.WriteDouble( mapping.M23 );
		sat.WriteDouble( mapping.M30 );
		sat.WriteDouble( mapping.M31 );
		sat.WriteDouble( mapping.M32 );
		sat.WriteDouble( mapping.M33 );
	}
}
public class SatAdeskSplineDataAttribute : SatAdeskAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "Spline_Data-adesk-attrib";
	private Point3D[] fitPoints;
	private double tolerance;
	private Vector3D startTangent;
	private Vector3D endTangent;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		int fitPointCount = sat.ReadInt();
		// A negative count is rejected here, while zero yields an empty array followed directly by
		// the tangents.
		if ( fitPointCount < 0 ) {
			throw new InvalidDataException( "Negative fit point count in spline data attribute." );
		}
		List<Point3D> readFitPoints = new List<Point3D>();
		for ( int fitPointIndex = 0; fitPointIndex < fitPointCount; fitPointIndex++ ) {
			readFitPoints.Add( sat.ReadPoint() );
		}
		fitPoints = readFitPoints.ToArray();
		// The tangents and tolerance come after all fit points, in this order.
		startTangent = sat.ReadVector();
		endTangent = sat.ReadVector();
		tolerance = sat.ReadDouble();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		// The length goes first so that ReadFields knows how many points to read back; ReadPoint
		// on read pairs with WritePosition here.
		sat.WriteInt( fitPoints.Length );
		foreach ( Point3D fitPoint in fitPoints ) {
			sat.WritePosition( fitPoint );
		}
		sat.WriteVector( startTangent );
		sat.WriteVector( endTangent );
		sat.WriteDouble( tolerance );
	}
}
public class SatAdeskTrueColorAttribute : SatAdeskAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "truecolor-adesk-attrib";
	private UInt32 argb;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// The int is reinterpreted as unsigned bits, so -1 becomes 0xFFFFFFFF; WriteFields casts
		// back to the same int.
		argb = ( UInt32 )sat.ReadInt();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteInt( ( Int32 )argb );
	}
}
}
