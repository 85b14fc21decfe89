using System;
using System.Text;

/// <summary>
/// Hexadecimal text of byte arrays.
/// </summary>
internal static class StringUtil
{
    public static string ToHexString(byte[] bytes, int start, int length, bool spaces)
    {
        StringBuilder builder = new StringBuilder(length * 3);
        for (int i = 0; i < length; i++)
        {
            if (spaces && i > 0)
                builder.Append(' ');
            builder.Append(bytes[start + i].ToString("x2"));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Reads two hex digits a byte; spaces between bytes are skipped. Null or empty gives null.
    /// </summary>
    public static byte[] FromHexString(string hex)
    {
        if (string.IsNullOrEmpty(hex))
            return null;
        hex = hex.Replace(" ", string.Empty);
        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
        return bytes;
    }
}
