using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives {
	/// <summary>
	/// Reads a point stored as three plain doubles, as the spline writers write control points.
	/// </summary>
	internal static class SatPointCodec {
		internal static Point3D ReadPoint( SatReaderBase reader ) {
			double x = reader.ReadDouble();
			double y = reader.ReadDouble();
			return new Point3D( x, y, reader.ReadDouble() );
		}
	}
}
