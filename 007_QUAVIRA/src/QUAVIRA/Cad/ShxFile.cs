using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad
{
	/// <summary>
	/// Changes a character read from a font file before it is used as the shape's character.
	/// </summary>
	internal delegate char CharRemapDelegate( char c );

	/// <summary>
	/// The orientations that the shapes of an SHX font are made for.
	/// </summary>
	public enum ShapeMode : byte
	{
		/// <summary>
		/// Horizontal text only.
		/// </summary>
		Horizontal = 0,
		/// <summary>
		/// Horizontal and vertical text.
		/// </summary>
		DualOrientation = 2
	}

	/// <summary>
	/// An SHX file: a font or a shape library made of shapes, each drawn by a short program of
	/// vectors and arcs (<see cref="ShxShape"/>). <see cref="Read"/> reads the three kinds: shape
	/// and text fonts ("shapes"), Unicode fonts ("unifont") and Asian big fonts ("bigfont").
	/// </summary>
	public class ShxFile
	{
		private readonly string fileName_;
		private readonly List<ShxShape> shapes_ = new List<ShxShape>();
		private readonly Dictionary<char, ShxShape> shapesByChar_ = new Dictionary<char, ShxShape>();
		private readonly Dictionary<ushort, ShxShape> shapesByIndex_ = new Dictionary<ushort, ShxShape>();
		private bool isUnicode_;

		public ShxFile( string fileName )
		{
			fileName_ = fileName;
		}

		/// <summary>
		/// Reads the SHX file at <paramref name="path"/>; codes of single-byte fonts are taken as
		/// characters of <paramref name="encoding"/>.
		/// </summary>
		public static ShxFile Load( string path, Encoding encoding )
		{
			using ( FileStream stream = File.OpenRead( path ) )
			{
				return Read( stream, path, encoding );
			}
		}

		/// <summary>
		/// Reads an SHX file from <paramref name="stream"/>.
		/// </summary>
		/// <exception cref="InvalidDataException">The stream is no SHX file.</exception>
		public static ShxFile Read( Stream stream, string fileName, Encoding encoding )
		{
			BinaryReader reader = new BinaryReader( stream );
			// The header is a text line such as "AutoCAD-86 shapes 1.0", ended by CR, LF and ^Z.
			StringBuilder header = new StringBuilder();
			int b;
			while ( ( b = stream.ReadByte() ) > 0 && b != 0x1a && header.Length < 64 )
				header.Append( (char)b );
			if ( b != 0x1a )
				throw new InvalidDataException( "Not an SHX file: " + fileName );
			string kind = header.ToString().Trim().ToLowerInvariant();
			ShxFile file = new ShxFile( fileName );
			ShxFontReaderBase shapeReader;
			if ( kind.StartsWith( "autocad-86 unifont", StringComparison.Ordinal ) )
			{
				file.isUnicode_ = true;
				shapeReader = new ShxUnicodeShapeReader( reader, encoding, file );
			}
			else if ( kind.StartsWith( "autocad-86 bigfont", StringComparison.Ordinal ) )
				shapeReader = new ShxIndexedShapeReader( reader, encoding, file );
			else if ( kind.StartsWith( "autocad-86 shapes 1.1", StringComparison.Ordinal ) )
				shapeReader = new ShxFixedCodeReader( reader, encoding, file );
			else if ( kind.StartsWith( "autocad-86 shapes", StringComparison.Ordinal ) )
				shapeReader = new ShxFontReaderBase( reader, encoding, null, file );
			else
				throw new InvalidDataException( "Unknown SHX file kind \"" + kind + "\": " + fileName );
			shapeReader.LoadShapes();
			return file;
		}

		public string FileName
		{
			get { return fileName_; }
		}

		/// <summary>
		/// The name the font gives itself.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// How far capitals reach above the baseline, in shape units.
		/// </summary>
		public byte FontAbove { get; set; }

		/// <summary>
		/// How far descenders reach below the baseline, in shape units.
		/// </summary>
		public byte FontBelow { get; set; }

		/// <summary>
		/// The character height of a big font, in shape units.
		/// </summary>
		public byte CharacterHeight { get; set; }

		/// <summary>
		/// The character width of a big font, in shape units.
		/// </summary>
		public byte CharacterWidth { get; set; }

		public ShapeMode Modes { get; set; }

		public byte FontEncoding { get; set; }

		public byte EmbeddingType { get; set; }

		/// <summary>
		/// Whether shape numbers are Unicode code points, two bytes long where a shape refers to
		/// another.
		/// </summary>
		public bool IsUnicode
		{
			get { return isUnicode_; }
		}

		public double Above
		{
			get { return FontAbove; }
		}

		public double Below
		{
			get { return FontBelow; }
		}

		/// <summary>
		/// The height of a character: the big font character height, or else what the font reaches
		/// above and below the baseline.
		/// </summary>
		public double Height
		{
			get { return CharacterHeight != 0 ? CharacterHeight : FontAbove + FontBelow; }
		}

		/// <summary>
		/// The distance between the columns of vertical text, in shape units: four thirds of the
		/// character height, as for the rows of horizontal text.
		/// </summary>
		public double HorizontalLinefeedAdvance
		{
			get { return ( FontAbove != 0 ? FontAbove : Height ) * 4.0 / 3.0; }
		}

		public IList<ShxShape> Shapes
		{
			get { return shapes_; }
		}

		/// <summary>
		/// Adds a shape; it becomes the shape of its character unless that character has one.
		/// </summary>
		public void AddEntity( ShxShape shape )
		{
			shapes_.Add( shape );
			if ( !shapesByIndex_.ContainsKey( shape.ShapeIndex ) )
				shapesByIndex_.Add( shape.ShapeIndex, shape );
			if ( shape.UnicodeCharIndex != '\0' && !shapesByChar_.ContainsKey( shape.UnicodeCharIndex ) )
				shapesByChar_.Add( shape.UnicodeCharIndex, shape );
		}

		/// <summary>
		/// Whether a shape stands for <paramref name="c"/>.
		/// </summary>
		public bool HasCharacter( char c )
		{
			return shapesByChar_.ContainsKey( c );
		}

		/// <summary>
		/// Lets <paramref name="shape"/> stand for <paramref name="c"/> too.
		/// </summary>
		public void AddCharacter( char c, ShxShape shape )
		{
			shapesByChar_[c] = shape;
		}

		/// <summary>
		/// The shape of character <paramref name="c"/>, or null.
		/// </summary>
		public ShxShape GetShape( char c )
		{
			ShxShape shape;
			shapesByChar_.TryGetValue( c, out shape );
			return shape;
		}

		public ShxShape GetShapeByIndex( ushort index )
		{
			ShxShape shape;
			shapesByIndex_.TryGetValue( index, out shape );
			return shape;
		}

		/// <summary>
		/// The shape with number <paramref name="index"/> and name <paramref name="description"/>
		/// (case ignored), or null.
		/// </summary>
		public ShxShape GetShapeByIndexAndDescription( ushort index, string description )
		{
			foreach ( ShxShape shape in shapes_ )
			{
				if ( shape.ShapeIndex == index && string.Equals( shape.Description, description, StringComparison.OrdinalIgnoreCase ) )
					return shape;
			}
			return null;
		}

		/// <summary>
		/// The number of the shape named <paramref name="description"/> (case ignored), or null.
		/// </summary>
		public ushort? GetShapeIndexByDescription( string description )
		{
			foreach ( ShxShape shape in shapes_ )
			{
				if ( string.Equals( shape.Description, description, StringComparison.OrdinalIgnoreCase ) )
					return shape.ShapeIndex;
			}
			return null;
		}

		public override string ToString()
		{
			return Name ?? fileName_;
		}
	}
}
