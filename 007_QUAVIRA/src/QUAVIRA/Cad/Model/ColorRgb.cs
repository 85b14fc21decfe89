/*
 * Plain RGB colour value held as three double components.
 */
namespace QUAVIRA.Cad.Model
{
	public struct ColorRgb
	{
		public double R;
		public double G;
		public double B;
		public ColorRgb(double r, double g, double b)
		{
			R = r;
			G = g;
			B = b;
		}
	}
}
