using System;

/// <summary>
/// Two values of one type, such as the start and end of a range.
/// </summary>
/// <remarks>
/// It stands in the global namespace: its callers (Storage.Windows.Ole, QUAVIRA.Cad.Base) share no
/// other.
/// </remarks>
[Serializable]
public struct Pair<T>
{
    public T First;
    public T Second;

    public Pair(T first, T second)
    {
        First = first;
        Second = second;
    }

    public override string ToString()
    {
        return "(" + First + ", " + Second + ")";
    }
}

/// <summary>
/// Two values of two types, such as the parts of a text before and after a break. It is a class,
/// so that a lookup that finds nothing can return null.
/// </summary>
[Serializable]
public class Pair<T1, T2>
{
    public T1 First;
    public T2 Second;

    public Pair(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }

    public override string ToString()
    {
        return "(" + First + ", " + Second + ")";
    }
}
