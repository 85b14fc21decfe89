/*
 * Mutable holder for two doubles, X and Y, with a text form for display.
 */
namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Holds a pair of double values.
	/// </summary>
	internal class DoublePair
	{
		private double x;
		private double y;

		public DoublePair( double x, double y )
		{
			this.x = x;
			this.y = y;
		}

		public double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
			}
		}

		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
			}
		}

		public override string ToString()
		{
			// Joins x and y with a separator string looked up by id.
			return x + global::StringLookup.GetString(77896) + y;
		}
	}
}
