/*
 * Maps a point back from normalized coordinates by scaling each axis and then adding an offset.
 */
namespace QUAVIRA.Math;

public class Point2DDenormalizer : IPoint2DTransform {
  public Vector2D Scale;
  public Vector2D Translation;

  public Point2DDenormalizer(Vector2D scale, Vector2D translation) {
    Scale = scale;
    Translation = translation;
  }

  public Point2D Transform(Point2D p) {
    return new Point2D(p.X * Scale.X + Translation.X, p.Y * Scale.Y + Translation.Y);
  }
}
