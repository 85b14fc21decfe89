/*
 * Holds the outcome of one font search: file name, loader, found location, found flag and any
 * exception, and renders it as one sentence through ToString. Subclasses name the lookup kind
 * through FontLookupType and may add text through AppendInfo, which ToString calls after the found
 * flag and before the exception and location parts. The exception constructor chains with found
 * set to false.
 */
using System;
using System.Text;

namespace QUAVIRA.Drawing;

/// <summary>
/// Records the kind of search done while trying to find a font with
/// <see cref="FontLookup"/>.
/// </summary>
public abstract class FontSearchResult
{
   private string m_filename;
   private IFontFileLoader m_fontFileLoader;
   private string m_foundLocation;
   private bool m_found;
   private Exception m_exception;

   /// <summary>
   /// ToString puts this value after "using" and before "lookup", naming the kind of search.
   /// </summary>
   public abstract string FontLookupType { get; }

   public FontSearchResult(string filename, IFontFileLoader fontFileLoader, bool found) {
      m_filename = filename;
      m_fontFileLoader = fontFileLoader;
      m_found = found;
   }

   public FontSearchResult(string filename, IFontFileLoader fontFileLoader, string foundLocation, bool found)
      : this(filename, fontFileLoader, found) {
      m_foundLocation = foundLocation;
   }

   /// <summary>
   /// Chains with found false, so Found stays false here unless the setter changes it later.
   /// </summary>
   public FontSearchResult(string filename, IFontFileLoader fontFileLoader, Exception exception)
      : this(filename, fontFileLoader, false) {
      m_exception = exception;
   }

   public string Filename {
      get { return m_filename; }
      set { m_filename = value; }
   }

   public IFontFileLoader FontFileLoader {
      get { return m_fontFileLoader; }
      set { m_fontFileLoader = value; }
   }

   public string FoundLocation {
      get { return m_foundLocation; }
      set { m_foundLocation = value; }
   }

   public bool Found {
      get { return m_found; }
      set { m_found = value; }
   }

   public Exception Exception {
      get { return m_exception; }
      set { m_exception = value; }
   }

   public override string ToString() {
      StringBuilder sb = new StringBuilder();
      Type fontFileLoaderType = m_fontFileLoader == null ? null : m_fontFileLoader.GetType();
      string fontFileLoaderInfo = m_fontFileLoader == null ? "<none>" : $"{fontFileLoaderType}('{m_fontFileLoader}')";
      sb.Append($"Search of a '{m_filename}' file using {FontLookupType} lookup with {fontFileLoaderInfo}, found: {m_found}");
      AppendInfo( sb );
      if ( m_exception != null )
         sb.Append($", but ended in an exception: {m_exception.Message}");
      // The location is printed only when found is true; the first constructor leaves it null,
      // which prints as empty quotes.
      if ( m_found )
         sb.Append($" end in a file: '{m_foundLocation}'");
      sb.Append('.');
      return sb.ToString();
   }

   /// <summary>
   /// Derived classes can append additional info to the string builder.
   /// </summary>
   protected virtual void AppendInfo(StringBuilder sb) {
   }

}
