/*
 * Reads and writes the body of a blend spline surface in a SAT stream, field by field in one fixed
 * order. ReadContent and WriteContent mirror each other. The order is two blend supports, the
 * spine curve, two tolerances and a radius-count identifier. That identifier decides whether one
 * or two variable radii and a cross section follow. Then come version-dependent u and v range
 * data, the approximation, the base class's binary-format content or flag, and, from version 7.0,
 * three ints. The base step is called directly at its place in the sequence, while this class's
 * overrides of those two hooks do nothing.
 */
using System;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.VarRadius;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BlendSupport;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Abstract base class for blend spline surface types.
	/// </summary>
	public abstract class SatBlendSplineSurfacePrimitive : SatSubSurfacePrimitive
	{
		private SatBlendSupport blendSupport1, blendSupport2;
		private SatCurvePrimitive spineCurve;
		private double tolerance1, tolerance2;

		/// <summary>
		/// Allowed values (with corresponding indexes) for enumerated values.
		/// </summary>
		public readonly static string[] RadiusCountEnumValues = { "no_radius", "one_radius", "two_radii", "two_blend_surf" };

		/// <summary>
		/// Allowed values (with corresponding indexes) for enumerated values.
		/// </summary>
		public readonly static int[] RadiusCountEnumIndexes = { -1, 0, 1, 1 };

		/// <summary>
		/// Allowed values (with corresponding indexes) for enumerated values.
		/// </summary>
		public enum RadiusCount
		{
			/// <summary>
			/// Corresponding to "no_radius".
			/// </summary>
			NoRadius = -1,
			/// <summary>
			/// Corresponding to "one_radius".
			/// </summary>
			OneRadius = 0,
			/// <summary>
			/// Corresponding to "two_radii" or "two_blend_surf".
			/// </summary>
			TwoRadii = 1,
		}

		/// <summary>
		/// Stays NoRadius after a read of "no_radius", in which case variableRadius1,
		/// variableRadius2 and varCrossSection are never assigned and stay null.
		/// </summary>
		private RadiusCount radiusCount;
		private SatVariableRadius variableRadius1;
		private SatVariableRadius variableRadius2;
		private SatVarCrossSection varCrossSection;
		private BasicSatInterval urange;
		private int unatural_a, unatural_b;
		/// <summary>
		/// Starts unbounded and keeps that value when a file older than version 2.1 gate 79 carries
		/// no v range.
		/// </summary>
		private BasicSatInterval vrange = new BasicSatInterval( double.NegativeInfinity, double.PositiveInfinity );
		private int vnatural_a;
		private double ufrac, vfrac;
		private int uoff_type, voff_type;
		private int fixed_dir_type, fixed_dir;

		internal override int ReadSpecialIndex( SatReaderBase a )
		{
			return 20900;
		}
		internal override void ReadContent( SatReaderBase a )
		{
			blendSupport1 = SatBlendSupport.ReadBlendSupport( a );
			blendSupport2 = SatBlendSupport.ReadBlendSupport( a );
			spineCurve = SatCurvePrimitive.ReadCurve( a );

			tolerance1 = a.ReadDouble();
			tolerance2 = a.ReadDouble();
			// The two parallel arrays map identifiers to indexes, so "no_radius" gives -1
			// (NoRadius), "one_radius" gives 0, and both "two_radii" and "two_blend_surf" give 1
			// (TwoRadii).
			radiusCount = (RadiusCount)a.ReadEnum( RadiusCountEnumValues,
				RadiusCountEnumIndexes );
			if (radiusCount != RadiusCount.NoRadius)
			{
				// A second radius is present only for TwoRadii; the cross section follows the
				// radii in both the one- and two-radius cases.
				variableRadius1 = SatVariableRadius.ReadVariableRadius( a );
				if ( radiusCount == RadiusCount.TwoRadii )
					variableRadius2 = SatVariableRadius.ReadVariableRadius( a );
				varCrossSection = new SatVarCrossSection();
				varCrossSection.ReadBody( a );

			}
			// From 5.0 gate 48 only urange is stored; older files carry the u interval, urange,
			// the v interval and two natural ints, in that order.
			if ( a.Version >= AcisFormat.AcisVersion5_0_Gate48 )
				urange = new BasicSatInterval( a );
			else
			{
				intervalInUDirection = new BasicSatInterval( a );
				urange = new BasicSatInterval( a );
				intervalInVDirection = new BasicSatInterval( a );
				unatural_a = a.ReadInt();
				unatural_b = a.ReadInt();
			}
			if (a.Version >= AcisFormat.AcisVersion2_1_Gate79)
			{
				vrange = new BasicSatInterval( a );
				vnatural_a = a.ReadInt();
				// The stream stores vfrac before ufrac, and the writer keeps that order.
				vfrac = a.ReadDouble();
				ufrac = a.ReadDouble();
				uoff_type = a.ReadInt();
			}
			if ( a.Version >= AcisFormat.AcisVersion5_0_Gate48 )
				ReadApproximation( a );
			// The base binary-format content is read here, after the approximation and before the
			// 7.0 fields, because this class's own override of that hook is empty.
			base.ReadContentBinaryFormat( a );
			// Reset first so that files older than 7.0 leave these at zero rather than at values
			// from an earlier read.
			voff_type = fixed_dir_type = fixed_dir = 0;
			if (a.Version >= AcisFormat.AcisVersion7_0)
			{
				voff_type = a.ReadInt();
				fixed_dir_type = a.ReadInt();
				fixed_dir = a.ReadInt();
			}
		}

		internal override void WriteContent( SatWriterBase a )
		{
			SatBlendSupport.WriteBlendSupport( a, blendSupport1 );
			a.WriteNewLine();
			SatBlendSupport.WriteBlendSupport( a, blendSupport2 );
			a.WriteNewLine();
			SatCurvePrimitive.WriteCurve( a, spineCurve );
			a.WriteDouble( tolerance1 );
			a.WriteDouble( tolerance2 );
			a.WriteNewLine();
			a.WriteIdentifier( RadiusCountEnumValues, RadiusCountEnumIndexes, (int)radiusCount );
			if (radiusCount != RadiusCount.NoRadius)
			{
				SatVariableRadius.WriteVariableRadius( a, variableRadius1 );
				if ( radiusCount == RadiusCount.TwoRadii )
					SatVariableRadius.WriteVariableRadius( a, variableRadius2 );
				varCrossSection.Write( a );
			}
			a.WriteNewLine();
			// Follows the same version split as ReadContent so the written stream can be read back
			// field for field.
			if ( a.Version < AcisFormat.AcisVersion5_0_Gate48 )
			{
				intervalInUDirection.WriteInterval( a );
				urange.WriteInterval( a );
				intervalInVDirection.WriteInterval( a );
				a.WriteInt( unatural_a );
				a.WriteInt( unatural_b );
			}
			else
				urange.WriteInterval( a );
			a.WriteNewLine();
			if ( a.Version >= AcisFormat.AcisVersion2_1_Gate79 )
			{
				vrange.WriteInterval( a );
				a.WriteNewLine();
				a.WriteInt( vnatural_a );
				a.WriteDouble( vfrac );
				a.WriteDouble( ufrac );
				a.WriteNewLine();
				a.WriteInt( uoff_type );
				a.WriteNewLine();
			}
			if ( a.Version >= AcisFormat.AcisVersion5_0_Gate48 )
				WriteApproximation( a );
			// Writes the base flag at the same position where ReadContent reads the base binary
			// content.
			base.WriteFlag( a );
			if ( a.Version >= AcisFormat.AcisVersion7_0 )
			{
				a.WriteNewLine();
				a.WriteInt( voff_type );
				a.WriteInt( fixed_dir_type );
				a.WriteInt( fixed_dir );
			}
		}

		/// <summary>
		/// Empty because ReadContent already calls the base implementation at the right point in
		/// the field order.
		/// </summary>
		internal override void ReadContentBinaryFormat( SatReaderBase a )
		{
			// Left emnpty on purpose.
		}

		internal override void WriteFlag( SatWriterBase a )
		{
			// Left empty on purpose.
		}

		/// <summary>
		/// Default constructor of SatBlendSplineSurfacePrimitive taking no arguments.
		/// </summary>
		protected SatBlendSplineSurfacePrimitive()
		{
		}
	}
}
