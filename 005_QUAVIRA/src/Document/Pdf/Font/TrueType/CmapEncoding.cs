namespace Document.Pdf.Font.TrueType;

/// <summary>
/// Known encodings for the Windows platform ID.
/// </summary>
public enum WindowsEncoding : ushort
{
    /// <summary>
    /// Typically applies to symbol fonts.
    /// </summary>
    Symbol = 0,

    /// <summary>
    /// Unicode BMP (UCS-2)
    /// </summary>
    UnicodeBmpUcs2 = 1,

    /// <summary>
    /// ShiftJIS.
    /// </summary>
    ShiftJIS = 2,

    /// <summary>
    /// PRC.
    /// </summary>
    PRC = 3,

    /// <summary>
    /// Big5.
    /// </summary>
    Big5 = 4,

    /// <summary>
    /// Wansung.
    /// </summary>
    Wansung = 5,

    /// <summary>
    /// Johab.
    /// </summary>
    Johab = 6,

    /// <summary>
    /// Unicode UCS-4
    /// </summary>
    UnicodeUcs4 = 10
}

/// <summary>
/// Known encodings for the Unicode platform ID.
/// </summary>
public enum UnicodeEncoding : ushort
{
    /// <summary>
    /// Default semantics.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Version 1.1 semantics.
    /// </summary>
    Version1_1 = 1,

    /// <summary>
    /// ISO 10646 1993 semantics (deprecated).
    /// </summary>
    Iso10646_1993Deprecated = 2,

    /// <summary>
    /// Unicode BMP-only.
    /// </summary>
    Unicode2_0BmpOnly = 3,

    /// <summary>
    /// Unicode UCS-4.
    /// </summary>
    Unicode2_0 = 4,

    /// <summary>
    /// Unicode Variation Sequences.
    /// </summary>
    UnicodeVariationSequences = 5,

    /// <summary>
    /// Full Unicode coverage.
    /// </summary>
    FullUnicodeCoverage = 6
}
