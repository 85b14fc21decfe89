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
