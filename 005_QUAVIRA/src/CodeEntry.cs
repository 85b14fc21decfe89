/// <summary>
/// Two-integer table entry; ReadDynamicTables stores each decoded code length in Code.
/// </summary>
internal struct CodeEntry
{
    public int Length;

    public int Code;
}
