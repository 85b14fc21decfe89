using System;
using System.Collections.Generic;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Math
{
  /// <summary>
  /// Singleton class to represent a <see cref="IBounds3D"/> is empty,
  /// rather than, say, <c>null</c>.
  /// </summary>
  public class EmptyBounds3D : IBounds3D
  {
    /// <summary>
    /// Fetch the only instance of <see cref="EmptyBounds3D"/> available.
    /// </summary>
    public static readonly IBounds3D Instance = new EmptyBounds3D();


    #region Private Constructors

    /// <summary>
    /// We protect instantiation externally by declaring this private.
    /// </summary>
    private EmptyBounds3D()
    {
    }

    #endregion Private Constructors


    #region Implementation of IBounds3D

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="points">The list of points that should contain the corners.</param>
    public void CollectCorners(IList<Point3D> points)
    {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="points">The list of points that should contain the corners.</param>
    public void CollectCorners(List<Point3D> points)
    {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="transform">The transform to use to transform the conceptual
    /// bounds before collecting the corners.</param>
    /// <param name="points">The list of points that should contain the corners.</param>
    public void CollectCorners(Matrix4D transform, IList<Point3D> points)
    {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="addPoint">A function that should be called to add a corner
    /// to be collected.</param>
    public void CollectCorners(Action<Point3D> addPoint)
    {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="transform">The transform to use to transform the conceptual
    /// bounds before collecting the corners.</param>
    /// <param name="addPoint">A function that should be called to add a corner
    /// to be collected.</param>
    public void CollectCorners(Matrix4D transform, Action<Point3D> addPoint)
    {
    }

    /// <summary>
    /// Returns a list of our corners.
    /// </summary>
    /// <returns>List of our corners.</returns>
    public IList<Point3D> GetCorners()
    {
      // The shared empty array is returned, so callers see no corners and no new list is
      // allocated. It is shared by every caller and must not be modified.
      return Point3D.EmptyArray;
    }

    /// <summary>
    /// Returns this as our bounds are empty.
    /// </summary>
    /// <param name="delta">The amount by which we should expand our bounds in all
    /// directions.</param>
    /// <returns>this.</returns>
    public IBounds3D GetExpandedBounds(double delta)
    {
      // Expanding empty bounds by any delta, even a negative one, leaves them empty, so the same
      // singleton is returned.
      return this;
    }

    /// <summary>
    /// Returns <see cref="double.MinValue"/>, as our bounds are emtpy.
    /// </summary>
    /// <returns><see cref="double.MinValue"/>, as our bounds are empty.</returns>
    public double GetLength()
    {
      // The length is double.MinValue, the most negative double, and not zero. A caller taking the
      // largest length over several bounds is therefore never raised by an empty one, but the
      // result must not be used as a real size.
      return double.MinValue;
    }

    /// <summary>
    /// Returns this as our bounds are empty.
    /// </summary>
    /// <param name="transform">The transform describing the transformation to apply.</param>
    /// <returns>this.</returns>
    public IBounds3D GetTransformedBounds(Matrix4D transform)
    {
      // Any transform of nothing is still nothing, so the singleton is returned and no copy is
      // made.
      return this;
    }

    /// <summary>
    /// Returns <see cref="double.MinValue"/>, as our bounds are empty.
    /// </summary>
    /// <returns><see cref="double.MinValue"/>, as our bounds are empty.</returns>
    public double GetVolume()
    {
      // The volume is double.MinValue for the same reason as the length, so a sum of volumes that
      // includes this instance will go hugely negative.
      return double.MinValue;
    }

    /// <summary>
    /// Returns <c>false</c>, as our bounds are empty.
    /// </summary>
    /// <param name="point">The point to test.</param>
    /// <param name="precision">The precision of the test.</param>
    /// <returns><c>false</c>.</returns>
    public bool IsInside(Point3D point, double precision)
    {
      // No point lies inside empty bounds, whatever the precision is.
      return false;
    }

    /// <summary>
    /// Returns <see cref="Point3D.NaN"/> (lousy option).
    /// </summary>
    /// <returns><see cref="Point3D.NaN"/> (lousy option).</returns>
    public Point3D UnspecifiedCornerPosition
    {
      // No corner exists, so every coordinate is NaN. Any arithmetic or comparison with it yields
      // NaN or false, and the caller has to test for that itself.
      get { return Point3D.NaN; }
    }

    #endregion Implementation of IBounds3D
  }
}
