using System;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// The character style that a piece of text is laid out in: font, height, width factor, slant,
	/// spacing and colour. An SHX font name gives an <see cref="ShxFont"/>, any other name a
	/// TrueType font through System.Drawing (<see cref="FontAdapter"/>).
	/// </summary>
	internal class TextStyle
	{
		private readonly DxfModel model_;
		private string fontName_;
		private string bigFontFilename_;
		private double height_ = 1.0;
		private double widthFactor_ = 1.0;
		private double obliqueAngle_;
		private double characterSpacingFactor_ = 1.0;
		private bool isBold_;
		private bool isItalic_;
		private bool isVertical_;
		private Color color_;
		private IDxfFont font_;

		/// <summary>
		/// Creates a style whose SHX fonts are looked up through <paramref name="model"/> (may be null).
		/// </summary>
		public TextStyle( DxfModel model )
		{
			model_ = model;
		}

		/// <summary>
		/// Creates a copy of <paramref name="other"/>, to be changed where a text changes its style.
		/// </summary>
		public TextStyle( TextStyle other )
		{
			model_ = other.model_;
			fontName_ = other.fontName_;
			bigFontFilename_ = other.bigFontFilename_;
			height_ = other.height_;
			widthFactor_ = other.widthFactor_;
			obliqueAngle_ = other.obliqueAngle_;
			characterSpacingFactor_ = other.characterSpacingFactor_;
			isBold_ = other.isBold_;
			isItalic_ = other.isItalic_;
			isVertical_ = other.isVertical_;
			color_ = other.color_;
			font_ = other.font_;
		}

		/// <summary>
		/// The font: an SHX file name (with or without ".shx"), a TrueType file name or a font
		/// family name.
		/// </summary>
		public string FontName
		{
			get { return fontName_; }
			set { fontName_ = value; font_ = null; }
		}

		/// <summary>
		/// The SHX big font that holds the characters of Asian code pages.
		/// </summary>
		public string BigFontFilename
		{
			get { return bigFontFilename_; }
			set { bigFontFilename_ = value; font_ = null; }
		}

		/// <summary>
		/// The text height.
		/// </summary>
		public double Height
		{
			get { return height_; }
			set { height_ = value; font_ = null; }
		}

		/// <summary>
		/// The height the glyphs are scaled to.
		/// </summary>
		public double FixedTextHeight
		{
			get { return height_; }
		}

		/// <summary>
		/// How far below the top of the text its baseline lies: the text height.
		/// </summary>
		public double BaselineOffset
		{
			get { return height_; }
		}

		/// <summary>
		/// The stretch of the characters along the baseline; 1 keeps their shape.
		/// </summary>
		public double WidthFactor
		{
			get { return widthFactor_; }
			set { widthFactor_ = value; font_ = null; }
		}

		/// <summary>
		/// The horizontal scale of the glyphs relative to the text height, that is the width factor.
		/// </summary>
		public double ObliqueFactor
		{
			get { return widthFactor_; }
		}

		/// <summary>
		/// The slant of the characters in radians; positive slants to the right.
		/// </summary>
		public double ObliqueAngle
		{
			get { return obliqueAngle_; }
			set { obliqueAngle_ = value; font_ = null; }
		}

		/// <summary>
		/// The factor the advance of each character is stretched by (tracking); 1 is the font's
		/// own spacing.
		/// </summary>
		public double CharacterSpacingFactor
		{
			get { return characterSpacingFactor_; }
			set { characterSpacingFactor_ = value; font_ = null; }
		}

		/// <summary>
		/// The scale of the vertical extent that bounds are measured with; 1 keeps it.
		/// </summary>
		public double SimplifyBorderWidth
		{
			get { return 1.0; }
		}

		public bool IsBold
		{
			get { return isBold_; }
			set { isBold_ = value; font_ = null; }
		}

		public bool IsItalic
		{
			get { return isItalic_; }
			set { isItalic_ = value; font_ = null; }
		}

		/// <summary>
		/// Whether characters run downwards instead of to the right.
		/// </summary>
		public bool IsVertical
		{
			get { return isVertical_; }
			set { isVertical_ = value; font_ = null; }
		}

		public Color Color
		{
			get { return color_; }
			set { color_ = value; }
		}

		/// <summary>
		/// The font at this style's size, made when first asked for.
		/// </summary>
		public IDxfFont Font
		{
			get
			{
				if ( font_ == null )
					font_ = CreateFont();
				return font_;
			}
		}

		private IDxfFont CreateFont()
		{
			string name = fontName_ ?? string.Empty;
			string extension = System.IO.Path.GetExtension( name );
			bool mayBeShx = extension.Length == 0 || string.Equals( extension, ".shx", StringComparison.OrdinalIgnoreCase );
			if ( mayBeShx && name.Length > 0 && model_ != null )
			{
				ShxFile shxFile = model_.GetShxFile( name, null );
				if ( shxFile != null )
					return new ShxFont( new ShxTextMetrics( this, shxFile ), false );
			}
			return new FontAdapter( new FontTextElement( this, false ) );
		}
	}
}
