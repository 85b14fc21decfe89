using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Gives the length along which a line type pattern runs for a vector in a transformed
	/// coordinate system.
	/// </summary>
	public interface ILineTypeScaler
	{
		/// <summary>
		/// The pattern length of <paramref name="vector"/>.
		/// </summary>
		double GetScaledLength( Vector2D vector );

		/// <summary>
		/// The pattern length of <paramref name="vector"/>.
		/// </summary>
		double GetScaledLength( Vector3D vector );

		/// <summary>
		/// The true and the pattern length of <paramref name="vector"/>.
		/// </summary>
		void GetLengths( Vector2D vector, out double trueLength, out double scaledLength );

		/// <summary>
		/// Corrects a WCS to OCS transform for the scaling, so that pattern shapes keep their size.
		/// </summary>
		Matrix3D ApplyWcsToOcsCorrection( Matrix3D matrix );
	}
}
