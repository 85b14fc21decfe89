using System;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Sat primitive for exact_spl_sur.
	/// </summary>
	public class SatExactSplineSurfacePrimitive : SatSubSurfacePrimitive
	{
		/// <summary>
		/// Allowed values (with corresponding indexes) for enumerated values.
		/// </summary>
		public readonly static string[] ExtendedFlagEnumValues = { "unextended", "extended_g1", "version_212_g2" };

		/// <summary>
		/// Allowed values (with corresponding indexes) for enumerated values.
		/// </summary>
		public enum ExtendedFlag
		{
			/// <summary>
			/// Corresponding to "unextended"
			/// </summary>
			Unextended = 0,
			/// <summary>
			/// Corresponding to "extended_g1"
			/// </summary>
			Extended_g1 = 1,
			/// <summary>
			/// Corresponding to "version_212_g2"
			/// </summary>
			Version_212_g2 = 2
		}

		private BasicSatInterval intervalInUDirection = new BasicSatInterval( double.NegativeInfinity, double.PositiveInfinity );
		private BasicSatInterval intervalInVDirection = new BasicSatInterval( double.NegativeInfinity, double.PositiveInfinity );
		private ExtendedFlag extendedFlag;

		/// <summary>
		/// The tag name of the entity.
		/// </summary>
		public const string TagName = "exact_spl_sur";

		/// <summary>
		/// Tag name of an older variant of this entity.
		/// </summary>
		public const string OldTagName = "exactsur";

		/// <summary>
		/// Gets the tag name (possibly with indexes) to use for this
		/// entity for the specified sat version. Implementation must
		/// override this method is they don't want to simply return
		/// GetType().Name with "Sat" removed and the first letter
		/// lowercased and do are not relying on the sat version. Overrides
		/// require the override keyword, since this method is already
		/// defined as virtual in SatEntity.
		/// </summary>
		/// <param name="version">The sat version to write to.</param>
		public override string GetTag( int version )
		{
			return TagName;
		}

		internal override void ReadContent( SatReaderBase a )
		{
			// The approximation comes before the exactness and the intervals, which differs from
			// the blend order.
			ReadApproximation( a );
			base.ReadContentBinaryFormat( a );

			// The parameter intervals exist only from version 2.1 gate 30.
			if ( a.Version >= AcisFormat.AcisVersion2_1_Gate30 )
			{
				this.intervalInUDirection = new BasicSatInterval( a );
				this.intervalInVDirection = new BasicSatInterval( a );
			}

			// Files older than 7.0 carry no flag and are treated as unextended.
			if ( a.Version >= AcisFormat.AcisVersion7_0 )
				extendedFlag = (ExtendedFlag)a.ReadEnum( ExtendedFlagEnumValues );
			else
				extendedFlag = ExtendedFlag.Unextended;
		}

		internal override void WriteContent( SatWriterBase a )
		{
			WriteApproximation( a );
			base.WriteFlag( a );

			if ( a.Version >= AcisFormat.AcisVersion2_1_Gate30 )
			{
				this.intervalInUDirection.WriteInterval( a );
				this.intervalInVDirection.WriteInterval( a );
			}

			if (a.Version >= AcisFormat.AcisVersion7_0)
				a.WriteIdentifier( ExtendedFlagEnumValues, (int)extendedFlag );
		}

		/// <summary>
		/// Empty because ReadContent restores exactness directly after the approximation.
		/// </summary>
		internal override void ReadContentBinaryFormat( SatReaderBase a )
		{
			// Left empty on purpose.
		}

		internal override void WriteFlag( SatWriterBase a )
		{
			// Left empty on purpose.
		}

		internal override int ReadSpecialIndex( SatReaderBase a )
		{
			return 20900;
		}
	}
}
