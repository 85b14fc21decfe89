using System;

namespace QUAVIRA.Math.Exact.Geometry;

/// <summary>Static class for operations on long Rational Point2 triangles.</summary>
public static class Triangle2LR
{
	#region Methods

  /// <summary>Determines whether the specified point is inside (or on edge of) triangle p0-p1-p2.</summary>
  public static bool ContainsPoint(Point2LR p, Point2LR p0, Point2LR p1, Point2LR p2)
  {
    Vector2LR vector01 = Point2LR.Subtract(p1, p0);
    // A point counts as inside only when it lies to the right of, or on, every edge p0-p1, p1-p2,
    // p2-p0, so the triangle must be given in clockwise order. With the vertices in
    // counterclockwise order, every point not on an edge line returns false. Example: p0=(0,0),
    // p1=(0,1), p2=(1,0) and p=(0.25,0.25) gives 1*0.25 - 0*0.25 = 0.25 for the first edge.
    if (!(vector01.Y * (p.X - p0.X) - vector01.X * (p.Y - p0.Y)).IsNegative)
    {
      Vector2LR vector12 = Point2LR.Subtract(p2, p1);
      if (!(vector12.Y * (p.X - p1.X) - vector12.X * (p.Y - p1.Y)).IsNegative)
      {
        Vector2LR vector20 = Point2LR.Subtract(p0, p2);
        if (!(vector20.Y * (p.X - p2.X) - vector20.X * (p.Y - p2.Y)).IsNegative)
          return true;
      }
    }
    return false;
  }

  /// <summary>Determines whether the specified point is on or inside (or on edge of) triangle p0-p1-p2 and on which edges it is on.</summary>
  public static bool ContainsPoint(Point2LR p, Point2LR p0, Point2LR p1, Point2LR p2, out int onEdgeFlags)
  {
    // Bit 1 means edge p0-p1, bit 2 means edge p1-p2 and bit 4 means edge p2-p0. A point on a
    // vertex sets two bits. After an early false, only the bits for edges already checked are set.
    onEdgeFlags = 0;

    Vector2LR vector01 = new Vector2LR(p1.X - p0.X, p1.Y - p0.Y);
    LongRational crossProduct = vector01.Y * (p.X - p0.X) - vector01.X * (p.Y - p0.Y);
    if (crossProduct.IsNegative)
      return false;
    if (crossProduct.IsZero)
      onEdgeFlags |= 1;

    Vector2LR vector12 = new Vector2LR(p2.X - p1.X, p2.Y - p1.Y);
    crossProduct = vector12.Y * (p.X - p1.X) - vector12.X * (p.Y - p1.Y);
    if (crossProduct.IsNegative)
      return false;
    if (crossProduct.IsZero != false)
      onEdgeFlags |= 2;

    Vector2LR vector20 = new Vector2LR(p0.X - p2.X, p0.Y - p2.Y);
    crossProduct = vector20.Y * (p.X - p2.X) - vector20.X * (p.Y - p2.Y);
    if (crossProduct.IsNegative)
      return false;
    if (crossProduct.IsZero != false)
      onEdgeFlags |= 4;

    return true;
  }

  /// <summary>Determines whether the specified point is on or inside (or on edge of) triangle p0-p1-p2 and on which edges it is on.</summary>
  public static bool ContainsPoint(Point2LR p, Point2LR p0, Point2LR p1, Point2LR p2, int skipEdgeIndex, out int onEdgeFlags, out int outsideEdgeIndex)
  {
    onEdgeFlags = 0;
    // Stays -1 unless an edge test fails. Otherwise it names the first failing edge in the order
    // 0, 1, 2.
    outsideEdgeIndex = -1;

    // A skipped edge is never tested, so it can neither reject the point nor set its flag bit.
    if (skipEdgeIndex != 0)
    {
      Vector2LR vector01 = new Vector2LR(p1.X - p0.X, p1.Y - p0.Y);
      LongRational crossProduct = vector01.Y * (p.X - p0.X) - vector01.X * (p.Y - p0.Y);
      if (crossProduct.IsNegative)
      {
        outsideEdgeIndex = 0;
        return false;
      }
      if (crossProduct.IsZero)
        onEdgeFlags |= 1;
    }

    if (skipEdgeIndex != 1)
    {
      Vector2LR vector12 = new Vector2LR(p2.X - p1.X, p2.Y - p1.Y);
      LongRational crossProduct = vector12.Y * (p.X - p1.X) - vector12.X * (p.Y - p1.Y);
      if (crossProduct.IsNegative)
      {
        outsideEdgeIndex = 1;
        return false;
      }
      if (crossProduct.IsZero != false)
        onEdgeFlags |= 2;
    }

    if (skipEdgeIndex != 2)
    {
      Vector2LR vector20 = new Vector2LR(p0.X - p2.X, p0.Y - p2.Y);
      LongRational crossProduct = vector20.Y * (p.X - p2.X) - vector20.X * (p.Y - p2.Y);
      if (crossProduct.IsNegative)
      {
        outsideEdgeIndex = 2;
        return false;
      }
      if (crossProduct.IsZero != false)
        onEdgeFlags |= 4;
    }

    return true;
  }

  #endregion
}
