/*
 * Two single-instance IRegion values, Outside starting with an inside count of 0 and Inside with
 * 1, and ForFlag picks between them from a boolean.
 */
namespace QUAVIRA.Math.Geometry.GarlaviaClipping
{
    internal class OutsideRegion : IRegion
    {
        /// <summary>
        /// Private, so Outside is the only instance.
        /// </summary>
        private OutsideRegion()
        {
        }

        public static readonly IRegion Outside = new OutsideRegion();

        public int InitialInsideCount
        {
            get { return 0; }
        }

        /// <summary>
        /// True gives Inside (count 1), false gives Outside (count 0).
        /// </summary>
        public static IRegion ForFlag(bool inside)
        {
            return (inside) ? InsideRegion.Inside : Outside;
        }
    }

    internal class InsideRegion : IRegion
    {
        private InsideRegion()
        {
        }

        public static readonly IRegion Inside = new InsideRegion();

        public int InitialInsideCount
        {
            get { return 1; }
        }
    }
}
