using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Text;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// Finds the system fonts that font names stand for, and turns single-line and multiline text
	/// into the element trees that <see cref="TextLayoutter"/> lays out.
	/// </summary>
	internal static class FontLookup
	{
		private static readonly Dictionary<string, FontFamily> families_ = new Dictionary<string, FontFamily>( StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// Finds the installed font family that <paramref name="typefaceName"/> (a family name or a
		/// font file name) stands for, and the style to use it in. When none is found the generic
		/// sans serif family is given and false returned.
		/// </summary>
		public static bool FindFont( string typefaceName, bool isBold, bool isItalic, out FontFamily fontFamily,
			out FontStyle fontStyle, out FontDescriptor fontDescriptor )
		{
			string name = System.IO.Path.GetFileNameWithoutExtension( typefaceName ?? string.Empty ).Trim();
			FontFamily found;
			lock ( families_ )
			{
				if ( !families_.TryGetValue( name, out found ) )
				{
					found = FindFamily( name );
					families_[name] = found;
				}
			}
			bool isFound = found != null;
			fontFamily = found ?? FontFamily.GenericSansSerif;
			fontStyle = FontStyle.Regular;
			FontStyle wanted = ( isBold ? FontStyle.Bold : FontStyle.Regular ) | ( isItalic ? FontStyle.Italic : FontStyle.Regular );
			if ( fontFamily.IsStyleAvailable( wanted ) )
				fontStyle = wanted;
			else if ( !fontFamily.IsStyleAvailable( FontStyle.Regular ) )
			{
				foreach ( FontStyle style in new[] { FontStyle.Bold, FontStyle.Italic, FontStyle.Bold | FontStyle.Italic } )
				{
					if ( fontFamily.IsStyleAvailable( style ) )
					{
						fontStyle = style;
						break;
					}
				}
			}
			fontDescriptor = new FontDescriptor( fontFamily.Name, fontStyle );
			return isFound;
		}

		/// <summary>
		/// The installed family with the name given, ignoring case and spaces, or else the first
		/// whose name starts with it; null when there is none.
		/// </summary>
		private static FontFamily FindFamily( string name )
		{
			if ( name.Length == 0 )
				return null;
			string key = name.Replace( " ", string.Empty );
			FontFamily startsWith = null;
			using ( InstalledFontCollection installed = new InstalledFontCollection() )
			{
				foreach ( FontFamily family in installed.Families )
				{
					string familyKey = family.Name.Replace( " ", string.Empty );
					if ( string.Equals( familyKey, key, StringComparison.OrdinalIgnoreCase ) )
						return family;
					if ( startsWith == null && familyKey.StartsWith( key, StringComparison.OrdinalIgnoreCase ) )
						startsWith = family;
				}
			}
			return startsWith;
		}

		/// <summary>
		/// Turns the "\U+XXXX" escapes, with which text in a code page stores characters that the
		/// code page lacks, back into those characters.
		/// </summary>
		public static string NormalizeUnicodeForCpString( string text )
		{
			if ( text == null || text.IndexOf( '\\' ) < 0 )
				return text;
			StringBuilder result = new StringBuilder( text.Length );
			int i = 0;
			while ( i < text.Length )
			{
				int code;
				if ( IsUnicodeEscape( text, i, out code ) )
				{
					result.Append( (char)code );
					i += 7;
				}
				else
					result.Append( text[i++] );
			}
			return result.ToString();
		}

		private static bool IsUnicodeEscape( string text, int index, out int code )
		{
			code = 0;
			return index + 7 <= text.Length && text[index] == '\\' && ( text[index + 1] == 'U' || text[index + 1] == 'u' ) &&
				text[index + 2] == '+' &&
				int.TryParse( text.Substring( index + 3, 4 ), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code );
		}

		/// <summary>
		/// The style that a text of <paramref name="height"/> in <paramref name="style"/> starts in.
		/// </summary>
		private static TextStyle CreateStyle( DxfTextStyle style, double height, Color color )
		{
			TextStyle textStyle = new TextStyle( style != null ? style.Model : null );
			if ( style != null )
			{
				textStyle.FontName = style.FontFilename;
				textStyle.BigFontFilename = style.ShxBigFontFilename;
				if ( style.WidthFactor > 0 )
					textStyle.WidthFactor = style.WidthFactor;
				textStyle.ObliqueAngle = style.ObliqueAngle;
				textStyle.IsVertical = style.IsVertical;
			}
			textStyle.Height = height;
			textStyle.Color = color;
			return textStyle;
		}

		/// <summary>
		/// A single-line text as one run in its style.
		/// </summary>
		public static GlyphRun GetFontSpan( string text, double height, double obliqueAngle, double widthFactor,
			DxfTextStyle style, Color color )
		{
			TextStyle textStyle = CreateStyle( style, height, color );
			textStyle.ObliqueAngle = obliqueAngle;
			if ( widthFactor > 0 )
				textStyle.WidthFactor = widthFactor;
			GlyphRun run = new GlyphRun( textStyle );
			if ( !string.IsNullOrEmpty( text ) )
				run.Add( new ElementGroup( text, textStyle ) );
			return run;
		}

		/// <summary>
		/// Reads the text of a multiline text, with its format codes, into paragraphs. Understood:
		/// \P (new paragraph), \p...; (paragraph format: indents, tabs, alignment, spacing), \f and \F
		/// (font, with |b1 and |i1 for bold and italic), \H (height; with x, relative), \W (width
		/// factor), \Q (slant in degrees), \T (tracking), \C (colour index), \c (RGB colour),
		/// \S...; (stacked text, laid out inline), \~ (no-break space), \U+XXXX, the escaped \\ \{ \},
		/// braces (a style group), tabs (tab character or ^I), ^J and line feeds (new paragraph) and
		/// %%c %%d %%p %%%. Other codes (\A, \L, \O, \K and the like) are read and skipped.
		/// </summary>
		public static ParagraphLayout[] GetSpanTrees( string text, double height, AttachmentPoint attachmentPoint,
			double lineSpacingFactor, LineSpacingStyle lineSpacingStyle, DxfTextStyle style, Color color,
			DrawingDirection drawingDirection )
		{
			return new MTextReader( text ?? string.Empty, height, attachmentPoint, lineSpacingFactor, lineSpacingStyle,
				CreateStyle( style, height, color ) ).Read();
		}

		private class MTextReader
		{
			private readonly string text_;
			private readonly double height_;
			private readonly double lineSpacingFactor_;
			private readonly LineSpacingStyle lineSpacingStyle_;
			private readonly ParagraphFormat defaultFormat_;
			private readonly List<ParagraphLayout> paragraphs_ = new List<ParagraphLayout>();
			private readonly Stack<TextStyle> styles_ = new Stack<TextStyle>();
			private readonly StringBuilder buffer_ = new StringBuilder();
			private ParagraphFormat format_;
			private TextStyle style_;
			private ParagraphLayout paragraph_;
			private int index_;

			public MTextReader( string text, double height, AttachmentPoint attachmentPoint, double lineSpacingFactor,
				LineSpacingStyle lineSpacingStyle, TextStyle style )
			{
				text_ = text;
				height_ = height;
				lineSpacingFactor_ = lineSpacingFactor;
				lineSpacingStyle_ = lineSpacingStyle;
				defaultFormat_ = new ParagraphFormat( attachmentPoint, lineSpacingFactor );
				format_ = defaultFormat_;
				style_ = style;
			}

			public ParagraphLayout[] Read()
			{
				StartParagraph();
				while ( index_ < text_.Length )
				{
					char c = text_[index_++];
					switch ( c )
					{
						case '\\':
							ReadCode();
							break;
						case '{':
							Flush();
							styles_.Push( style_ );
							break;
						case '}':
							Flush();
							if ( styles_.Count > 0 )
								style_ = styles_.Pop();
							break;
						case '\t':
							AddTab();
							break;
						case '\r':
							break;
						case '\n':
							EndParagraph();
							break;
						case '^':
							ReadControlCharacter();
							break;
						case '%':
							ReadPercentCode();
							break;
						default:
							buffer_.Append( c );
							break;
					}
				}
				Flush();
				paragraphs_.Add( paragraph_ );
				return paragraphs_.ToArray();
			}

			/// <summary>
			/// Starts a paragraph in the current format; when that has tab stops, its text goes into
			/// a segment that knows them (text straight on the line uses the default stops, and can
			/// be justified word by word).
			/// </summary>
			private void StartParagraph()
			{
				paragraph_ = new ParagraphLayout( format_, lineSpacingFactor_, lineSpacingStyle_, style_ );
				if ( format_.TabStops.Length > 0 )
					paragraph_.StartSegment( style_ );
			}

			private void EndParagraph()
			{
				Flush();
				paragraphs_.Add( paragraph_ );
				StartParagraph();
			}

			private void Flush()
			{
				if ( buffer_.Length == 0 )
					return;
				paragraph_.AddText( buffer_.ToString(), style_ );
				buffer_.Length = 0;
			}

			private void AddTab()
			{
				Flush();
				paragraph_.AddText( "\t", style_ );
			}

			/// <summary>
			/// The text up to the next ';' (or the end), which is consumed.
			/// </summary>
			private string ReadArgument()
			{
				int end = text_.IndexOf( ';', index_ );
				if ( end < 0 )
					end = text_.Length;
				string argument = text_.Substring( index_, end - index_ );
				index_ = System.Math.Min( end + 1, text_.Length );
				return argument;
			}

			private TextStyle ChangeStyle()
			{
				Flush();
				style_ = new TextStyle( style_ );
				return style_;
			}

			/// <summary>
			/// A number, or with an "x" at its end a factor of <paramref name="current"/>.
			/// </summary>
			private static double ParseValue( string argument, double current )
			{
				bool relative = argument.EndsWith( "x", StringComparison.OrdinalIgnoreCase );
				double value;
				if ( !double.TryParse( relative ? argument.Substring( 0, argument.Length - 1 ) : argument, NumberStyles.Float,
					CultureInfo.InvariantCulture, out value ) )
					return current;
				return relative ? value * current : value;
			}

			private void ReadCode()
			{
				if ( index_ >= text_.Length )
					return;
				char code = text_[index_++];
				switch ( code )
				{
					case 'P':
					case 'N':
					case 'X':
						EndParagraph();
						break;
					case 'p':
						Flush();
						format_ = new ParagraphFormat( defaultFormat_, format_, ReadArgument(), height_ );
						paragraph_.SetFormat( format_, style_ );
						paragraph_.StartSegment( style_ );
						break;
					case 'f':
					case 'F':
						ReadFont( ReadArgument() );
						break;
					case 'H':
						{
							TextStyle style = ChangeStyle();
							style.Height = ParseValue( ReadArgument(), style.Height );
							break;
						}
					case 'W':
						{
							TextStyle style = ChangeStyle();
							style.WidthFactor = ParseValue( ReadArgument(), style.WidthFactor );
							break;
						}
					case 'Q':
						{
							TextStyle style = ChangeStyle();
							style.ObliqueAngle = ParseValue( ReadArgument(), style.ObliqueAngle * 180.0 / System.Math.PI ) * System.Math.PI / 180.0;
							break;
						}
					case 'T':
						{
							TextStyle style = ChangeStyle();
							style.CharacterSpacingFactor = ParseValue( ReadArgument(), style.CharacterSpacingFactor );
							break;
						}
					case 'C':
						{
							short colorIndex;
							if ( short.TryParse( ReadArgument(), NumberStyles.Integer, CultureInfo.InvariantCulture, out colorIndex ) )
								ChangeStyle().Color = Color.CreateFromColorIndex( colorIndex );
							break;
						}
					case 'c':
						{
							// The value is 0xRRGGBB, as DXF stores true colours.
							int rgb;
							if ( int.TryParse( ReadArgument(), NumberStyles.Integer, CultureInfo.InvariantCulture, out rgb ) )
								ChangeStyle().Color = Color.CreateFromRgb( rgb );
							break;
						}
					case 'S':
						buffer_.Append( ReadArgument().Replace( '^', '/' ).Replace( '#', '/' ).Replace( "\\", string.Empty ) );
						break;
					case '~':
						buffer_.Append( '\u00a0' );
						break;
					case 'U':
					case 'u':
						{
							int unicode;
							if ( IsUnicodeEscape( text_, index_ - 2, out unicode ) )
							{
								buffer_.Append( (char)unicode );
								index_ += 5;
							}
							else
								buffer_.Append( code );
							break;
						}
					case 'A':
					case 'a':
					case 'M':
						ReadArgument();
						break;
					case 'L':
					case 'l':
					case 'O':
					case 'o':
					case 'K':
					case 'k':
						break;
					default:
						buffer_.Append( code );
						break;
				}
			}

			/// <summary>
			/// "\fArial|b1|i0|c0|p34;": a family with bold and italic flags, or "\Ftxt.shx;": a font file.
			/// </summary>
			private void ReadFont( string argument )
			{
				string[] parts = argument.Split( '|' );
				TextStyle style = ChangeStyle();
				style.FontName = parts[0];
				style.IsBold = false;
				style.IsItalic = false;
				for ( int i = 1; i < parts.Length; i++ )
				{
					if ( parts[i] == "b1" )
						style.IsBold = true;
					else if ( parts[i] == "i1" )
						style.IsItalic = true;
				}
			}

			private void ReadControlCharacter()
			{
				if ( index_ >= text_.Length )
				{
					buffer_.Append( '^' );
					return;
				}
				switch ( text_[index_] )
				{
					case 'I':
						index_++;
						AddTab();
						break;
					case 'J':
						index_++;
						EndParagraph();
						break;
					case 'M':
						index_++;
						break;
					default:
						buffer_.Append( '^' );
						break;
				}
			}

			private void ReadPercentCode()
			{
				if ( index_ + 1 < text_.Length && text_[index_] == '%' )
				{
					switch ( char.ToLowerInvariant( text_[index_ + 1] ) )
					{
						case 'c':
							buffer_.Append( '\u00d8' );
							index_ += 2;
							return;
						case 'd':
							buffer_.Append( '\u00b0' );
							index_ += 2;
							return;
						case 'p':
							buffer_.Append( '\u00b1' );
							index_ += 2;
							return;
						case '%':
							buffer_.Append( '%' );
							index_ += 2;
							return;
					}
				}
				buffer_.Append( '%' );
			}
		}
	}
}
