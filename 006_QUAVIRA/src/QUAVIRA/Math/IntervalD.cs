using System;

namespace QUAVIRA.Math;

/// <summary>
/// An interval of doubles; an open end excludes its bound.
/// </summary>
[Serializable]
public class IntervalD
{
    private double min;
    private bool isMinOpen;
    private double max;
    private bool isMaxOpen;

    public IntervalD(double min, bool isMinOpen, double max, bool isMaxOpen)
    {
        this.min = min;
        this.isMinOpen = isMinOpen;
        this.max = max;
        this.isMaxOpen = isMaxOpen;
    }

    public double Min
    {
        get { return min; }
        set { min = value; }
    }

    public double Max
    {
        get { return max; }
        set { max = value; }
    }

    /// <summary>
    /// Whether the intervals share a value, their bounds widened by the tolerance.
    /// </summary>
    public bool Overlaps(IntervalD other, double tolerance)
    {
        bool belowOtherMax = isMinOpen || other.isMaxOpen ? min < other.max + tolerance : min <= other.max + tolerance;
        bool aboveOtherMin = isMaxOpen || other.isMinOpen ? max > other.min - tolerance : max >= other.min - tolerance;
        return belowOtherMax && aboveOtherMin;
    }
}
