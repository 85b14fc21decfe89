using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Sat primitive for helix_spl_sur.
	/// </summary>
	public class SatHelixSplineSurfacePrimitive : SatSubSurfacePrimitive
	{
		private BasicSatInterval urange;
		private Point3D startPoint;
		private QUAVIRA.Math.Vector3D axis;
		private QUAVIRA.Math.Vector3D magicVector;
		private QUAVIRA.Math.Vector3D unknownAxisRelated;
		private double magicDouble;

		/// <summary>
		/// First tuple of surfaces that the helix sweeps along.
		/// </summary>
		protected SatSurfacePrimitive firstSurface;

		/// <summary>
		/// Second tuple of surfaces that the helix sweeps along.
		/// </summary>
		protected SatSurfacePrimitive secondSurface;

		/// <summary>
		/// First tuple of 2D parameter curves.
		/// </summary>
		protected SatSpline2DPrimitive firstParamCurve2d = new SatSpline2DPrimitive();

		/// <summary>
		/// Second tuple of 2D parameter curves.
		/// </summary>
		protected SatSpline2DPrimitive secondParamCurve2d = new SatSpline2DPrimitive();

		QUAVIRA.Math.Vector3D universalVector;
		private QUAVIRA.Math.Vector3D finalDirection;

		/// <summary>
		/// The tag name of the entity.
		/// </summary>
		public const string TagName = "helix_spl_line";

		internal override int ReadSpecialIndex( SatReaderBase a )
		{
			return 21201;
		}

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

		/// <summary>
		/// The read is unconditional and ignores the version, so every field must be present
		/// whatever version the file declares.
		/// </summary>
		internal override void ReadContent( SatReaderBase a )
		{
			intervalInUDirection = new BasicSatInterval( a );
			intervalInVDirection = new BasicSatInterval( a );
			urange = new BasicSatInterval( a );
			startPoint = a.ReadPoint();
			axis = a.ReadVector();
			magicVector = a.ReadVector();
			unknownAxisRelated = a.ReadVector();
			magicDouble = a.ReadDouble();
			universalVector = a.ReadVector();

			// The two support surfaces come before their two parameter curves; Write keeps the
			// same order.
			firstSurface = SatSurfacePrimitive.ReadSurface( a );
			secondSurface = SatSurfacePrimitive.ReadSurface( a );
			// The parameter curves are created at field initialisation, so Restore fills existing
			// objects rather than new ones.
			firstParamCurve2d.ReadData( a );
			secondParamCurve2d.ReadData( a );
			finalDirection = a.ReadVector();
		}

		internal override void WriteContent( SatWriterBase a )
		{
			// Writing below 7.0 is refused, even though ReadContent accepts any version.
			if ( a.Version < AcisFormat.AcisVersion7_0 )
				throw new SatFormatException( "Unsupported version for writing a help_spl_line: " );

			intervalInUDirection.WriteInterval( a );
			intervalInVDirection.WriteInterval( a );
			urange.WriteInterval( a );
			a.WritePosition( startPoint );
			a.WriteVector( axis );
			a.WriteVector( magicVector );
			a.WriteVector( unknownAxisRelated );
			a.WriteDouble( magicDouble );
			a.WriteVector( universalVector );

			SatSurfacePrimitive.WriteSurface( a, firstSurface );
			SatSurfacePrimitive.WriteSurface( a, secondSurface );
			firstParamCurve2d.WriteData( a );
			secondParamCurve2d.WriteData( a );
			a.WriteVector( finalDirection );
		}

		internal override void ReadContentBinaryFormat( SatReaderBase a )
		{
			// Left empty on purpose.
		}

		internal override void WriteFlag( SatWriterBase a )
		{
			// Left empty on purpose.
		}
	}
}
