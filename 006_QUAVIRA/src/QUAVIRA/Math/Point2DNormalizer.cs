/*
 * Builds a paired forward and inverse mapping that centers a bounding box and scales it to a
 * target size. The normalizer shifts first and then scales. The denormalizer applies the
 * reciprocal scales and then adds the center back, so it undoes the normalizer.
 */
namespace QUAVIRA.Math;

public class Point2DNormalizer : IPoint2DTransform {
  public Vector2D Translation;
  public Vector2D Scale;

  public Point2DNormalizer(Vector2D translation, Vector2D scale) {
    Translation = translation;
    Scale = scale;
  }

  public Point2D Transform(Point2D p) {
    return new Point2D((p.X + Translation.X) * Scale.X,
                       (p.Y + Translation.Y) * Scale.Y);
  }

  public static bool CreateNormalizerAndDenormalizer(Bounds2D bounds, double targetLength,
                                                     out Point2DNormalizer normalizer,
                                                     out Point2DDenormalizer denormalizer) {
    Point2D center = bounds.Center;
    Vector2D positiveExtent = bounds.Max - bounds.Center;
    Vector2D negativeExtent = bounds.Center - bounds.Min;
    // Per axis, takes the larger of the two extents from the center, so the result covers both
    // sides of the box. Example: Max (4,2), Center (2,1) gives semidiagonal (2,1) and diag (4,2).
    Vector2D largestSemidiag =
        new Vector2D(positiveExtent.X >= negativeExtent.X ? positiveExtent.X : negativeExtent.X,
                     positiveExtent.Y >= negativeExtent.Y ? positiveExtent.Y : negativeExtent.Y);
    Vector2D diag = 2 * largestSemidiag;
    // A zero width or height would divide by zero, so both outputs become null and the method
    // returns false.
    bool ok = diag.X != 0 && diag.Y != 0;
    if (ok) {
      normalizer =
          new Point2DNormalizer(Point2D.Zero - bounds.Center,
                                new Vector2D(targetLength / diag.X, targetLength / diag.Y));
      // With targetLength 2 and Center (2,1), the normalizer sends (4,2) to (1,1) and the
      // denormalizer sends it back: (1*2+2, 1*1+1) = (4,2).
      denormalizer = new Point2DDenormalizer(new Vector2D(diag.X / targetLength, diag.Y / targetLength),
                                             (Vector2D)bounds.Center);
    } else {
      normalizer = null;
      denormalizer = null;
    }
    return ok;
  }
}
