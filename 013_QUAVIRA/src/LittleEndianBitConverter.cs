/// <summary>
/// Reads and writes values least significant byte first, whatever the machine's byte order.
/// </summary>
internal static class LittleEndianBitConverter
{
    public static int ToInt32(byte[] value)
    {
        return ToInt32(value, 0);
    }

    public static int ToInt32(byte[] value, int startIndex)
    {
        return value[startIndex] | (value[startIndex + 1] << 8) | (value[startIndex + 2] << 16) | (value[startIndex + 3] << 24);
    }
}
