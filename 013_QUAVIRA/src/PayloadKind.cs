/// <summary>
/// Byte-backed enumeration of three kinds, numbered one through three.
/// </summary>
internal enum PayloadKind : byte {
    Standard = 1,
    Extended = 2,
    Legacy = 3
}
