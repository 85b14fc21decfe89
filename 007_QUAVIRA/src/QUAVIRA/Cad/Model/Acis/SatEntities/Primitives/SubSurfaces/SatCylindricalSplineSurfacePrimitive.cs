using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Primitive class for cyl_spl_sur.
	/// </summary>
	public class SatCylindricalSplineSurfacePrimitive : SatSummarySplineSurfacePrimitive
	{
		/// <summary>
		/// The tag name of the entity.
		/// </summary>
		public const string TagName = "cyl_spl_sur";

		/// <summary>
		/// Tag name of an older variant of this entity.
		/// </summary>
		public const string OldTagName = "cylsur";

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
			// The tag depends on the version: 21200 and up gives "cyl_spl_sur", 20800 to 21199
			// gives "cylsur", and older gives "cylspl".
			if ( version >= 21200 )
				return TagName;
			if (version >= 20800)
				return "cylsur";
			return "cylspl";
		}

		internal override void ReadContent( SatReaderBase a )
		{
			curveInUDirection = SatCurvePrimitive.ReadCurve( a );

			// The v direction curve is always a straight line built from the stored direction and
			// point, which is why Write can cast it back to a straight.
			SatStraightPrimitive straight = new SatStraightPrimitive();
			curveInVDirection = straight;
			straight.Direction = a.ReadVector();
			// The point is shared by the straight's position and the summary point field.
			point = straight.Position = a.ReadPoint();

			ReadApproximation( a );
		}

		internal override void WriteContent( SatWriterBase a )
		{
			// Unlike the other writers, this one starts a new line before the u curve.
			a.WriteNewLine();
			SatCurvePrimitive.WriteCurve( a, curveInUDirection );
			a.WriteNewLine();
			SatStraightPrimitive straight = (SatStraightPrimitive)curveInVDirection;
			a.WriteVector( straight.Direction );
			a.WriteNewLine();
			a.WritePosition( point );
			a.WriteNewLine();
			WriteApproximation( a );
		}
	}
}
