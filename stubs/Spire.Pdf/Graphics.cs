// Stand-in for Spire.Pdf's graphics helpers (Spire.Pdf.Graphics), which no registry serves:
// the unit conversion that 001_AL2PDF uses, and the string format it sets up.
namespace Spire.Pdf.Graphics
{
    public enum PdfGraphicsUnit
    {
        Point,
        Millimeter
    }

    public class PdfUnitConvertor
    {
        public float ConvertUnits(float value, PdfGraphicsUnit from, PdfGraphicsUnit to)
        {
            return value * PointsPer(from) / PointsPer(to);
        }

        private static float PointsPer(PdfGraphicsUnit unit)
        {
            return unit == PdfGraphicsUnit.Millimeter ? 72f / 25.4f : 1f;
        }
    }

    public class PdfStringFormat
    {
        public bool LineLimit { get; set; } = true;
    }
}
