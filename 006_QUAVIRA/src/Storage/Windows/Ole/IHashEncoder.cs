namespace Storage.Windows.Ole
{
    /// <summary>
    /// Turns the bytes of a stored string into text.
    /// </summary>
    internal interface IHashEncoder
    {
        string Encode(byte[] bytes);

        /// <summary>
        /// Whether each character takes two bytes, so lengths stored in characters count double.
        /// </summary>
        bool IsUnicode();
    }
}
