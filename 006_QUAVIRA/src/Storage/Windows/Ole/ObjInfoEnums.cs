namespace Storage.Windows.Ole
{
    /// <summary>
    /// Object type word of an ObjInfo stream, kept as read.
    /// </summary>
    internal enum AccessFlags : ushort
    {
    }

    /// <summary>
    /// Flags word of an ObjInfo stream; values the enum does not define read as the default.
    /// </summary>
    internal enum ItemKind : ushort
    {
    }

    /// <summary>
    /// Clipboard format word of an ObjInfo stream, kept as read.
    /// </summary>
    internal enum OptionFlags : short
    {
    }
}
