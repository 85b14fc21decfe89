using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
/// Renders shapes as outlines. The 2D overloads carry a transform, a fill flag and an extrusion
/// depth.
/// </summary>
public interface IPathDrawer
{
  void DrawPath(IShape4D path, Color color);

  /// <summary>
  /// The forText flag lets an implementation treat a whole text string differently from ordinary
  /// geometry.
  /// </summary>
  void DrawPath(IShape2D path, Matrix4D transform, Color color, bool filled, bool forText, double extrusion);

  /// <summary>
  /// Called once per character outline when IsSeparateCharDrawingPreferred returns true. It has no
  /// forText flag because it is only used for text.
  /// </summary>
  void DrawCharPath(IShape2D path, Matrix4D transform, Color color, bool filled, double extrusion);

  /// <summary>Specifies whether per character drawing is preferred.</summary>
  /// <returns>
  ///   true if per character drawing is preferred, false otherwise.
  /// </returns>
  /// <remarks>
  /// <para>
  ///   In case per character drawing is preferred, DrawCharPath should be used instead of DrawPath to draw the individual
  ///   character outlines.
  /// </para>
  /// <para>
  ///   Drawing per character generally looks nicer if the rendering includes individually draws lines for each of the
  ///   outline edges as these otherwise are shared between the two adjacent characters, but are only drawn once. If this is
  ///   not an issue (e.g. because edges are drawn as quads) performance can be improved by using DrawPath instead which
  ///   caches
  ///   stuff better.
  /// </para>
  /// </remarks>
  bool IsSeparateCharDrawingPreferred();
}
