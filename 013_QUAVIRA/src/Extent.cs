/// <summary>
/// Plain mutable value type holding two integer bounds, Start and End.
/// </summary>
internal struct Extent {
    public int Start;
    
    public int End;
}
