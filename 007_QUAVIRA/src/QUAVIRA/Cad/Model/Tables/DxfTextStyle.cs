using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A text style: the font and the height, width and slant of the texts that use it.
	/// </summary>
	public class DxfTextStyle : DxfTableRecord
	{
		private TextStyleFlags flags_;
		private double fixedHeight_;
		private double widthFactor_ = 1;
		private double obliqueAngle_;
		private TextGenerationFlags textGenerationFlags_;
		private double lastHeightUsed_ = 0.2;
		private string fontFilename_;
		private string shxBigFontFilename_;

		/// <summary>
		/// Initializes a text style without a name.
		/// </summary>
		public DxfTextStyle()
		{
		}

		/// <summary>
		/// Initializes a text style with the specified name and font file.
		/// </summary>
		public DxfTextStyle( string name, string fontFilename )
			: base( name )
		{
			fontFilename_ = fontFilename;
		}

		/// <summary>Gets or sets the text style flags (DXF group code 70).</summary>
		public TextStyleFlags Flags
		{
			get { return flags_; }
			set { flags_ = value; }
		}

		/// <summary>Gets or sets whether the style holds shapes rather than a font.</summary>
		public bool IsShape
		{
			get { return ( flags_ & TextStyleFlags.IsShape ) != 0; }
			set { flags_ = value ? flags_ | TextStyleFlags.IsShape : flags_ & ~TextStyleFlags.IsShape; }
		}

		/// <summary>Gets or sets whether texts of this style are drawn vertically.</summary>
		public bool IsVertical
		{
			get { return ( flags_ & TextStyleFlags.IsVertical ) != 0; }
			set { flags_ = value ? flags_ | TextStyleFlags.IsVertical : flags_ & ~TextStyleFlags.IsVertical; }
		}

		/// <summary>Gets or sets the fixed text height; 0 lets each text set its own height.</summary>
		public double FixedHeight
		{
			get { return fixedHeight_; }
			set { fixedHeight_ = value; }
		}

		/// <summary>Gets or sets the width factor of the characters.</summary>
		public double WidthFactor
		{
			get { return widthFactor_; }
			set { widthFactor_ = value; }
		}

		/// <summary>Gets or sets the slant of the characters in radians.</summary>
		public double ObliqueAngle
		{
			get { return obliqueAngle_; }
			set { obliqueAngle_ = value; }
		}

		/// <summary>Gets or sets how texts of this style are mirrored.</summary>
		public TextGenerationFlags TextGenerationFlags
		{
			get { return textGenerationFlags_; }
			set { textGenerationFlags_ = value; }
		}

		/// <summary>Gets or sets the height last used for a text of this style.</summary>
		public double LastHeightUsed
		{
			get { return lastHeightUsed_; }
			set { lastHeightUsed_ = value; }
		}

		/// <summary>Gets or sets the file name of the font, an SHX or TrueType file.</summary>
		public string FontFilename
		{
			get { return fontFilename_; }
			set { fontFilename_ = value; }
		}

		/// <summary>Gets or sets the file name of the SHX big font, for Asian characters.</summary>
		public string ShxBigFontFilename
		{
			get { return shxBigFontFilename_; }
			set { shxBigFontFilename_ = value; }
		}

		/// <summary>Gets the font name: the font file name without folder and extension.</summary>
		public string FontName
		{
			get { return string.IsNullOrEmpty( fontFilename_ ) ? fontFilename_ : System.IO.Path.GetFileNameWithoutExtension( fontFilename_ ); }
		}

		/// <summary>
		/// Returns the clone of this text style in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfTextStyle clone = (DxfTextStyle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTextStyle();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the font and text properties of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfTextStyle style = (DxfTextStyle)from;
			flags_ = style.flags_;
			fixedHeight_ = style.fixedHeight_;
			widthFactor_ = style.widthFactor_;
			obliqueAngle_ = style.obliqueAngle_;
			textGenerationFlags_ = style.textGenerationFlags_;
			lastHeightUsed_ = style.lastHeightUsed_;
			fontFilename_ = style.fontFilename_;
			shxBigFontFilename_ = style.shxBigFontFilename_;
		}

		/// <summary>
		/// The first of <paramref name="loaders"/> that finds the font file
		/// <paramref name="filename"/>, or null; <paramref name="onLoad"/> hears which one found it.
		/// </summary>
		public static QUAVIRA.Drawing.IFontFileLoader FindFontLoader( System.Collections.Generic.List<QUAVIRA.Drawing.IFontFileLoader> loaders, string filename, System.Action<QUAVIRA.Drawing.IFontFileLoader, string, bool> onLoad )
		{
			foreach ( QUAVIRA.Drawing.IFontFileLoader loader in loaders )
			{
				if ( loader.GetFileInfo( filename ) != null )
				{
					onLoad( loader, filename, false );
					return loader;
				}
			}
			return null;
		}
	}
}
