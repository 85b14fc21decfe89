using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SixLabors.Fonts;

namespace QUAVIRA.Drawing;

/// <summary>
/// Provides methods for adding font files to a <see cref="FontCollection"/> and accessing the underlying font stream.
/// </summary>
public class FontAdd
{
    public FontAdd()
    {
    }

    /// <summary>
    /// Base class for adding fonts from a file on the file system.
    /// </summary>
    public class FromFile
    {
        /// <summary>
        /// Only stored here, so a missing or unreadable path is not detected until Add or GetStream
        /// runs.
        /// </summary>
        protected string filename;

        public FromFile(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Adds a single font from a file.
        /// </summary>
        public class FromFont : FromFile, IFontAdd
        {
            public FromFont(string filename) : base(filename) { }

            public void Add(FontCollection fonts, out IEnumerable<FontFamily> fontFamilies, out IEnumerable<FontDescription> fontDescriptions)
            {
                // The single-font overload fills exactly one description, so both out sequences
                // are wrapped as one-element arrays to match the collection form.
                FontFamily fontFamily = fonts.Add(filename, out FontDescription fontDescription);
                fontFamilies = new[] { fontFamily };
                fontDescriptions = new[] { fontDescription };
            }

            /// <summary>
            /// Each call opens a new read-only file stream that the caller must dispose; the file
            /// is not kept open by this object.
            /// </summary>
            public Stream GetStream()
            {
                return File.OpenRead(filename);
            }
        }

        /// <summary>
        /// Adds a font collection from a file.
        /// </summary>
        public class FromFontCollection : FromFile, IFontAdd
        {
            public FromFontCollection(string filename) : base(filename) { }

            public void Add(FontCollection fonts, out IEnumerable<FontFamily> fontFamilies, out IEnumerable<FontDescription> fontDescriptions)
            {
                // The library returns every family in the collection file and reports their
                // descriptions through the out parameter, so both outputs may hold several
                // entries.
                fontFamilies = fonts.AddCollection(filename, out fontDescriptions);
            }

            public Stream GetStream()
            {
                return File.OpenRead(filename);
            }
        }
    }

    /// <summary>
    /// Base class for adding fonts from an embedded assembly resource.
    /// </summary>
    public class FromAssemblyResource
    {
        /// <summary>
        /// Both values are stored unchecked; the resource is looked up again on every Add and
        /// GetStream call.
        /// </summary>
        protected Assembly assembly;
        protected string resourceName;

        public FromAssemblyResource(Assembly assembly, string resourceName)
        {
            this.assembly = assembly;
            this.resourceName = resourceName;
        }

        /// <summary>
        /// Adds a single font from an embedded assembly resource.
        /// </summary>
        public class FromFont : FromAssemblyResource, IFontAdd
        {
            public FromFont(Assembly assembly, string resourceName) : base(assembly, resourceName) { }

            public void Add(FontCollection fonts, out IEnumerable<FontFamily> fontFamilies, out IEnumerable<FontDescription> fontDescriptions)
            {
                FontDescription fontDescription;
                FontFamily fontFamily;
                // The null-forgiving operator hides a missing resource, so a wrong resourceName
                // surfaces as an exception inside fonts.Add rather than here.
                using (Stream stream = assembly.GetManifestResourceStream(resourceName)!)
                {
                    // The font is read while the stream is open; disposing it afterwards is fine
                    // because the collection no longer needs the resource stream.
                    fontFamily = fonts.Add(stream, out fontDescription);
                }
                // Assigned after the using block so the out values are set only once the read
                // succeeded.
                fontFamilies = new[] { fontFamily };
                fontDescriptions = new[] { fontDescription };
            }

            public Stream GetStream()
            {
                // Each call opens a new resource stream that the caller owns and must dispose; a
                // missing resource yields null despite the non-null annotation.
                return assembly.GetManifestResourceStream(resourceName)!;
            }
        }

        /// <summary>
        /// Adds a font collection from an embedded assembly resource.
        /// </summary>
        public class FromFontCollection : FromAssemblyResource, IFontAdd
        {
            public FromFontCollection(Assembly assembly, string resourceName) : base(assembly, resourceName) { }

            public void Add(FontCollection fonts, out IEnumerable<FontFamily> fontFamilies, out IEnumerable<FontDescription> fontDescriptions)
            {
                using (Stream stream = assembly.GetManifestResourceStream(resourceName)!)
                {
                    // The out values are assigned inside the using block, so both are read before
                    // the stream is disposed.
                    fontFamilies = fonts.AddCollection(stream, out fontDescriptions);
                }
            }

            public Stream GetStream()
            {
                // Each call opens a new stream owned by the caller; a wrong resource name gives
                // null here rather than an exception.
                return assembly.GetManifestResourceStream(resourceName)!;
            }
        }
    }
}

/// <summary>
/// Pairs a font file path, its parsed <see cref="FontDescription"/>, and the strategy to add it to a collection.
/// </summary>
public class FontDescriptionEx
{
    string filename;

    FontDescription fontDescription;

    IFontAdd fontAdd;

    /// <summary>
    /// The fields are stored as given with no checks, so any of them can be null if the caller
    /// passes null.
    /// </summary>
    public FontDescriptionEx(string filename, FontDescription fontDescription, IFontAdd addFonts)
    {
        this.filename = filename;
        this.fontDescription = fontDescription;
        this.fontAdd = addFonts;
    }

    /// <summary>
    /// Filename is not read by the FontAdd strategy, so changing it does not change which source
    /// FontAdd loads.
    /// </summary>
    public string Filename
    {
        get { return filename; }
        set { filename = value; }
    }

    public FontDescription FontDescription
    {
        get { return fontDescription; }
        set { fontDescription = value; }
    }

    public IFontAdd FontAdd
    {
        get { return fontAdd; }
        set { fontAdd = value; }
    }
}

/// <summary>
/// Abstraction for loading fonts into a <see cref="FontCollection"/> from various sources.
/// </summary>
public interface IFontAdd
{
    /// <summary>
    /// Adds the font(s) from the underlying source to the given font collection.
    /// </summary>
    /// <param name="fonts">The font collection to add to.</param>
    /// <param name="fontFamilies">Receives the added font families.</param>
    /// <param name="fontDescriptions">Receives descriptions of the added fonts.</param>
    void Add(FontCollection fonts, out IEnumerable<FontFamily> fontFamilies, out IEnumerable<FontDescription> fontDescriptions);

    /// <summary>
    /// Opens the underlying data as a stream.
    /// </summary>
    Stream GetStream();
}
