/// <summary>
/// The channel byte of the license server's reply: 1 lets the license through, the others refuse.
/// </summary>
internal enum ChannelKind : byte {
    Full = 1,
    Trial = 2,
    Server = 3,
    Invalid = 4
}
