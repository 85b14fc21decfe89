/*
 * Maps font file names and font family names to lists of substitute names, keeping a separate
 * dictionary for each kind of name. Both dictionaries compare keys with
 * CaseInsensitiveStringComparer.Instance rather than default string equality. Callers fill them
 * through the two exposed properties, and the two lookup methods read them back. CreateDefault
 * returns a new instance seeded with one entry in each table.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Text;
namespace QUAVIRA.Cad.Model
{
    /// <summary>
    /// Default IFontSubstitution implementation.
    /// </summary>
    public class FontSubstitution : IFontSubstitution
    {
        /// <summary>
        /// Add throws on any key the comparer treats as equal to one already present, so callers
        /// filling this table through the property must check before adding.
        /// </summary>
        private readonly Dictionary<string, IList<string>> m_fontFileNameSubstitutions = new Dictionary<string, IList<string>>(CaseInsensitiveStringComparer.Instance);
        private readonly Dictionary<string, IList<string>> m_fontFamilyNameSubstitutions = new Dictionary<string, IList<string>>(CaseInsensitiveStringComparer.Instance);
        /// <summary>
        /// See <see cref="IFontSubstitution.FontFileNameSubstitions"/>.
        /// </summary>
        public Dictionary<string, IList<string>> FontFileNameSubstitions => m_fontFileNameSubstitutions;
        /// <summary>
        /// See <see cref="IFontSubstitution.FontFamilyNameSubstitions"/>.
        /// </summary>
        public Dictionary<string, IList<string>> FontFamilyNameSubstitions => m_fontFamilyNameSubstitutions;
        /// <summary>
        /// See <see cref="IFontSubstitution.GetPreferredSubstitionFontFileNames"/>.
        /// </summary>
        public IList<string> GetPreferredSubstitionFontFileNames(string fontFilename)
        {
            IList<string> substitution = null;
            // TryGetValue leaves substitution null when no entry matches, so callers get null
            // rather than an empty list, and a null fontFilename makes the dictionary throw.
            m_fontFileNameSubstitutions.TryGetValue(fontFilename, out substitution);
            return substitution;
        }
        /// <summary>
        /// See <see cref="IFontSubstitution.GetPreferredSubstitionFontFamilyNames"/>.
        /// </summary>
        public IList<string> GetPreferredSubstitionFontFamilyNames(string fontFamilyName)
        {
            // Follows the same lookup as the file-name method, but reads the family table, and
            // also returns null when no entry matches.
            IList<string> substitution = null;
            m_fontFamilyNameSubstitutions.TryGetValue(fontFamilyName, out substitution);
            return substitution;
        }
        /// <summary>
        /// Creates a default font substitution.
        /// </summary>
        /// <returns>A default font substitution.</returns>
        public static FontSubstitution CreateDefault()
        {
            // Each call builds a fresh instance, so changes made to one default's tables never
            // reach another.
            FontSubstitution fontSubstitution = new FontSubstitution();
            // The stored arrays are fixed-size, so calling Add on a returned IList throws
            // NotSupportedException.
            fontSubstitution.m_fontFileNameSubstitutions.Add("simplex.shx", new string[] { "txt.shx" });
            fontSubstitution.m_fontFamilyNameSubstitutions.Add("Times New Roman", new string[] { "Courier New" });
            return fontSubstitution;
        }
    }
}
