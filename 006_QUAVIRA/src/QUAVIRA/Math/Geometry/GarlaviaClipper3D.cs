using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Clips 3D polylines to the region of 2D polygons in the XY plane, Z interpolated (by
    /// <see cref="GarlaviaClipper3DT{T}"/>, which asks for a licence).
    /// </summary>
    public class GarlaviaClipper3D
    {
        private readonly GarlaviaClipper3DT<DoubleValue> clipper;

        public GarlaviaClipper3D(IList<Polygon2D> clip, PolygonFillMode fillMode)
            : this(clip, false, fillMode)
        {
        }

        /// <summary>
        /// reverseClipRegion keeps what lies outside the polygons.
        /// </summary>
        public GarlaviaClipper3D(IList<Polygon2D> clip, bool reverseClipRegion, PolygonFillMode fillMode)
        {
            List<IList<Point3DT<DoubleValue>>> polygons = new List<IList<Point3DT<DoubleValue>>>(clip.Count);
            foreach (Polygon2D polygon in clip)
            {
                List<Point3DT<DoubleValue>> points = new List<Point3DT<DoubleValue>>(polygon.Count);
                foreach (Point2D p in polygon)
                    points.Add(new Point3DT<DoubleValue>(p, new DoubleValue(0)));
                polygons.Add(points);
            }
            clipper = new GarlaviaClipper3DT<DoubleValue>(polygons, reverseClipRegion, fillMode);
        }

        /// <summary>
        /// The parts of the polylines inside the region; clipped tells whether anything was cut
        /// off.
        /// </summary>
        public IList<Polyline3D> Clip(IList<Polyline3D> subject, out bool clipped)
        {
            List<Polyline3DT<DoubleValue>> tagged = new List<Polyline3DT<DoubleValue>>(subject.Count);
            foreach (Polyline3D polyline in subject)
            {
                Polyline3DT<DoubleValue> t = new Polyline3DT<DoubleValue>(polyline.Count, polyline.Closed);
                foreach (Point3D p in polyline)
                    t.Add(new Point3DT<DoubleValue>(p, new DoubleValue(0)));
                tagged.Add(t);
            }
            IList<Polyline3DT<DoubleValue>> pieces = clipper.Clip(tagged, out clipped);
            List<Polyline3D> result = new List<Polyline3D>(pieces.Count);
            foreach (Polyline3DT<DoubleValue> piece in pieces)
            {
                Polyline3D p3 = new Polyline3D(piece.Count, piece.Closed);
                foreach (Point3DT<DoubleValue> p in piece)
                    p3.Add(p.Position);
                result.Add(p3);
            }
            return result;
        }
    }
}
