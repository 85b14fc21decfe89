/// <summary>
/// The phase of an offline license: a trial gets a grace period after its expiry date.
/// </summary>
internal enum PhaseKind : byte {
    Full = 0,
    Trial = 1
}
