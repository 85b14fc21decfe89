using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

/// <summary>
/// The polygons of one operand of the boolean operations (<see cref="Polygon2D.BooleanOperations"/>);
/// a reversed region holds its polygons walked backwards.
/// </summary>
[Serializable]
public class Region : List<Polygon2D.BooleanOperations.Polygon>
{
    private bool reversed;

    public Region(bool reversed)
    {
        this.reversed = reversed;
    }

    public bool Reversed
    {
        get { return reversed; }
    }
}
