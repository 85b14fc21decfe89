namespace QUAVIRA.Drawing
{
    /// <summary>
    /// Something that loads font files; a font search result tells which one found the font.
    /// </summary>
    public interface IFontFileLoader
    {
        /// <summary>
        /// The size and time of the font file named, or null when this loader does not find it.
        /// </summary>
        FileInfo GetFileInfo(string filename);
    }
}
