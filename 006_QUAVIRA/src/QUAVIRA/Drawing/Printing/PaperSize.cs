using QUAVIRA.ComponentModel;

namespace QUAVIRA.Drawing.Printing;

/// <summary>
/// Safe mechanism used to specify the size of a paper.
/// </summary>
public class PaperSize
{
    public PaperSize()
    {
    }

    /// <summary>
    /// Values are stored unchecked, so zero or negative sizes and a null name are accepted.
    /// </summary>
    public PaperSize(string name, int width, int height)
    {
        this.paperName = name;
        this.width = width;
        this.height = height;
    }

    int width;

    int height;

    /// <summary>
    /// Starts empty so Name and PaperName never return null when the parameterless constructor is
    /// used.
    /// </summary>
    string paperName = string.Empty;

    /// <summary>
    /// The name of the paper's size.
    /// </summary>
    public string Name
    {
        // Name and PaperName return the same field, so they always agree.
        get { return paperName; }
    }

    /// <summary>
    /// The name of the paper's size, for example "A5", "Letter".
    /// </summary>
    public string PaperName
    {
        get { return paperName; }
    }

    /// <summary>
    /// The width of the paper. 
    /// </summary>
    public int Width
    {
        get { return width; }
    }

    /// <summary>
    /// The height of the paper.
    /// </summary>
    public int Height
    {
        get { return height; }
    }
}
