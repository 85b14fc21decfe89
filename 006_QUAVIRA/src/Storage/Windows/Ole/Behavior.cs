namespace Storage.Windows.Ole
{
    /// <summary>
    /// How a property set matches property names: the value of its behavior property
    /// (id 0x80000003).
    /// </summary>
    public enum Behavior : uint
    {
        CaseInsensitive = 0,
        CaseSensitive = 1
    }
}
