namespace QUAVIRA.Drawing
{
    /// <summary>
    /// Something that loads font files; a font search result tells which one found the font.
    /// </summary>
    public interface IFontFileLoader
    {
    }
}
