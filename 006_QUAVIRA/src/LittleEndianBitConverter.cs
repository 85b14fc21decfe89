/// <summary>
/// Reads numbers stored least significant byte first, whatever the machine's own byte order.
/// </summary>
/// <remarks>
/// It stands in the global namespace: its callers (Storage.Windows.Ole, QUAVIRA.Cad.IO) share no
/// other.
/// </remarks>
internal static class LittleEndianBitConverter
{
    public static int ToInt32(byte[] bytes)
    {
        return ToInt32(bytes, 0);
    }

    public static int ToInt32(byte[] bytes, int offset)
    {
        return bytes[offset] | (bytes[offset + 1] << 8) | (bytes[offset + 2] << 16) | (bytes[offset + 3] << 24);
    }
}
