namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Maps a line weight to the width of the pen.
	/// </summary>
	public interface ILineWeightScaler
	{
		/// <summary>
		/// The pen width of <paramref name="lineWeight"/> (hundredths of a millimetre).
		/// </summary>
		double LineWeightToLineWidth( short lineWeight );
	}
}
