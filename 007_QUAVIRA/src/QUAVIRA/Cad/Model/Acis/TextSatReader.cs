/*
 * Parses SAT records from text. A Tokenizer splits the input on whitespace, and each Read method
 * pulls the next token or a fixed number of characters and converts it, using the invariant
 * culture for numbers. Running out of input raises SatEndOfDataException, and a token that does
 * not parse raises SatFormatException. The version decides the form of enums, unknown data and the
 * header. Fork returns a reader that shares the same tokenizer, so reads through any fork advance
 * one common position.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;
using DataType = QUAVIRA.Cad.Model.Acis.BinarySatReader.DataType;

namespace QUAVIRA.Cad.Model.Acis {
 internal class TextSatReader : SatReaderBase, IEntityReader, ISubEntityRegistry {
	  #region Constants

	  /// <summary>
	  /// TranslateIndex looks for this leading character to decide whether an explicit index token
	  /// follows.
	  /// </summary>
	  public const char NegativeSign = '-';

	  #endregion

	  #region Fields

	  readonly IEntityReader input;
	  readonly ISubEntityRegistry parent;
	  readonly int version;
	  /// <summary>
	  /// Shared cursor over the text; this reader and all its forks advance the same position.
	  /// </summary>
	  readonly Tokenizer tokenizer;

	  #endregion

	  #region Constructors

	  internal TextSatReader( IEntityReader input, ISubEntityRegistry parent, int version,
									 Tokenizer tokenizer ) {
		 this.input = input;
		 this.parent = parent;
		 this.version = version;
		 this.tokenizer = tokenizer;
	  }

	  #endregion

	  #region Methods

	  /// <summary>
	  /// At end of input this throws, whereas ReadIdentifier returns null.
	  /// </summary>
	  protected string ReadToken() {
		 string token = tokenizer.NextToken();
		 if ( token == null ) {
			throw new SatEndOfDataException();
		 }
		 return token;
	  }

	  /// <summary>
	  /// Reads an exact count of characters rather than a token; it is used for length-prefixed
	  /// strings and single-character markers.
	  /// </summary>
	  protected string ReadChars( int length ) {
		 string token = tokenizer.NextChars( length );
		 if ( token == null ) {
			throw new SatEndOfDataException();
		 }
		 return token;
	  }

	  /// <summary>
	  /// The offending token is appended to the message of the exception.
	  /// </summary>
	  int ParseInt( string token, string message ) {
		 int i;
		 if ( int.TryParse( token, out i ) ) {
			return i;
		 }
		 throw new SatFormatException( message + token );
	  }

	  int ParseNextInt( string message ) {
		 string token = ReadToken();
		 return ParseInt( token, message );
	  }

	  protected virtual SatReaderBase CreateReader( IEntityReader input,
																	 ISubEntityRegistry parent, int version,
																	 Tokenizer tokenizer ) {
		 return new TextSatReader( input, parent, version,
										  tokenizer );
	  }

	  /// <summary>
	  /// If the next character is '-', the token is read and its negation is returned; for example,
	  /// "-5" parses to -5 and yields 5. Otherwise nothing is consumed and encoding is returned
	  /// unchanged.
	  /// </summary>
	  public virtual int TranslateIndex( int encoding ) {
		 if ( tokenizer.PeekChar() == NegativeSign ) {
			return -ParseNextInt( StringLookup.GetString( 42246 ) );
		 }
		 else {
			return encoding;
		 }
	  }

	  public virtual int ReadInt() {
		 return ParseNextInt( StringLookup.GetString( 42746 ) );
	  }

	  public virtual int ReadPointer() {
		 return ParseNextInt( StringLookup.GetString( 42705 ) );
	  }

	  public virtual double ReadDouble() {
		 string token = ReadToken();
		 double value;
		 if ( double.TryParse( token, NumberStyles.AllowLeadingWhite |
		   NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
		   NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands |
		   NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out value ) ) {
			return value;
		 }
		 throw new SatFormatException( StringLookup.GetString( 42698 ) + token );
	  }

	  /// <summary>
	  /// The marker is taken as exactly one character, so it need not be separated from the
	  /// following text by whitespace.
	  /// </summary>
	  public virtual void ReadSubtypeStart() {
		 string token = ReadChars( 1 );
		 if ( token != StringLookup.GetString( 42659 ) ) {
			throw new SatFormatException( StringLookup.GetString( 42657 ) + token );
		 }
	  }

	  public virtual void ReadSubtypeEnd() {
		 string token = ReadChars( 1 );
		 if ( token != StringLookup.GetString( 42628 ) ) {
			throw new SatFormatException( StringLookup.GetString( 42626 ) + token );
		 }
	  }

	  /// <summary>
	  /// A string is a length token followed by that many characters taken verbatim, so it may
	  /// contain spaces; for example, "5 hello" yields "hello".
	  /// </summary>
	  public virtual string ReadString() {
		 int length = ParseNextInt( StringLookup.GetString( 42595 ) );
		 string token = ReadChars( length );
		 return token;
	  }

	  /// <summary>
	  /// From version 1.6 gate 26 on, the token is a name matched case-insensitively against
	  /// meanings. The result is i, or values[i] when values is given. Earlier versions store a
	  /// number, which is accepted only if it appears in values or, when values is null, lies
	  /// between 0 and meanings.Length-1. Anything else throws.
	  /// </summary>
	  public virtual int ReadEnum( string[] meanings, int[] values ) {
		 string token = ReadToken();

		 if ( version >= AcisFormat.AcisVersion1_6_Gate26 ) {
			// Case insensitive string comparison.
			for ( int i = meanings.Length - 1;i >= 0;i-- ) {
			   if ( string.Compare( token, meanings[ i ],
										   StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
				  return ( values == null ) ? i : values[ i ];
			   }
			}
		 }
		 else {
			int intValue = ParseInt( token, StringLookup.GetString( 42587 ) );

			if ( values != null ) {
			   for ( int i = values.Length - 1;i >= 0;i-- ) {
				  if ( intValue == values[ i ] ) {
					 return intValue;
				  }
			   }
			}
			else if ( intValue >= 0 && intValue < meanings.Length ) {
			   return intValue;
			}
		 }
		 throw new SatFormatException( StringLookup.GetString( 42587 ) + token );
	  }

	  public virtual int ReadEnum( string[] meanings ) {
		 return ReadEnum( meanings, null );
	  }

	  /// <summary>
	  /// The token is not checked here; it is handed to the holder unchanged as its SelectedText.
	  /// </summary>
	  public virtual void ReadFlag( IFlagHolder symbol ) {
		 string token = ReadToken();
		 symbol.SelectedText = token;
	  }

	  /// <summary>
	  /// At end of input this returns null instead of throwing.
	  /// </summary>
	  public virtual string ReadIdentifier() {
		 return tokenizer.NextToken();
	  }

	  /// <summary>
	  /// Takes the rest of the record through its terminator. Before version 1.3 gate 07, the whole
	  /// text becomes one string element. Later versions split the text at '$' followed by an
	  /// integer, which is stored as a Pointer element, and at '#', with the text between markers
	  /// stored as LongCharSring elements. The method always returns true.
	  /// </summary>
	  public virtual bool ReadUnknownData( ref List<UnknownDataElementBase> elements ) {
		 string lastToken = tokenizer.NextRecord();

		 if ( Version < AcisFormat.AcisVersion1_3_Gate07 ) {
			elements.Add(
			   new UnknownDataElement<string>( DataType.LongCharSring, lastToken ) );
		 }
		 else {
			/*
			* The record text may contain block markers ('$' followed by a number)
			* and sub-entity markers ('#'). Chunks of text between them are stored
			* as string elements, block markers as pointer elements.
			*/
			int indexText = 0;
			// Marks where the text chunk before the current marker ends; the chunk is emitted only
			// if it starts before this point.
			int indexBlockEnd = 0;
			// -2 means that no block number is pending.
			int blockId = -2;
			int index = 0;
			string rest = lastToken;
			while ( index < rest.Length ) {
			   if ( rest[ index ] == '$' ) {
				  // The token after '$' is tested as an integer. If it is one, index skips the
				  // '$', the digits and one following character.
				  Tokenizer tstr = new Tokenizer( rest.Substring( index + 1 ) );
				  string nbr = tstr.NextToken();
				  if ( int.TryParse( nbr, out blockId ) ) {
					 indexBlockEnd = index - 1;
					 index = index + nbr.Length + 2;
				  }
				  else {
					 // '$' not referring to a block start marker.
					 blockId = -2;
					 index++;
					 continue;
				  }
			   }
			   else if ( rest[ index ] == '#' ) {
				  indexBlockEnd = index - 1;
				  index++;
			   }
			   else {
				  index++;
				  continue;
			   }

			   // Either we reached a next block start marker or the next sub-
			   // entity marker. If we first encountered some text, create an
			   // unknown element for it before creating an element for the
			   // block start or sub-entity marker.
			   if ( indexText < indexBlockEnd ) {
				  // For example, with "ab $3 #": at index 3 the '$' gives nbr "3", indexBlockEnd 2
				  // and index 6, so "ab" is emitted and then pointer 3. The '#' at 6 sets
				  // indexBlockEnd 5, which is not after indexText 6, so no empty chunk is added.
				  string text = rest.Substring( indexText, indexBlockEnd - indexText );
				  elements.Add( new UnknownDataElement<string>( DataType.LongCharSring,
																						  text ) );
				  // Resetting indexBlockEnd and moving indexText past the marker stops the same
				  // text from being emitted twice.
				  indexBlockEnd = 0;
				  indexText = index;
			   }

			   // Store block start marker as unknown element.
			   if ( blockId != -2 ) {
				  elements.Add( new UnknownDataElement<int>( DataType.Pointer, blockId ) );
				  blockId = -2;
				  indexText = index;
			   }
			}
		 }
		 return true;
	  }

	  /// <summary>
	  /// Only a token of exactly "#" counts as the terminator. On a mismatch the token is still
	  /// consumed; the method then returns false if readOnMismatch is set and throws otherwise.
	  /// </summary>
	  public virtual bool ReadTerminator( bool readOnMismatch ) {
		 string val = ReadToken();
		 if ( val.Length == 1 && val[ 0 ] == '#' ) {
			return true;
		 }
		 else {
			if ( readOnMismatch ) {
			   return false;
			}
			else {
			   throw new SatFormatException( StringLookup.GetString( 42546 ) );
			}
		 }
	  }

	  /// <summary>
	  /// Reads the record count, the entity count and a history flag, where any nonzero value means
	  /// true. From version 2.0 gate 28 on, it also reads the product, the ACIS version, the date
	  /// and three doubles, in that order.
	  /// </summary>
	  public virtual void ReadHeader( SatHeader header ) {
		 header.NumberOfRecords = ReadInt();
		 header.EntityCount = ReadInt();
		 header.HistorySaved = ( ReadInt() != 0 );

		 if ( version >= AcisFormat.AcisVersion2_0_Gate28 ) {
			header.Product = ReadString();
			header.AcisVersion = ReadString();
			header.SetDate( ReadString() );
			header.MmPerUnit = ReadDouble();
			header.AbsoluteResolution = ReadDouble();
			header.NormalResolution = ReadDouble();
		 }
	  }

	  public virtual Point3D ReadPoint() {
		 Point3D point = new Point3D();
		 point.X = ReadDouble();
		 point.Y = ReadDouble();
		 point.Z = ReadDouble();
		 return point;
	  }

	  public virtual Vector3D ReadVector() {
		 Vector3D vector = new Vector3D();
		 vector.X = ReadDouble();
		 vector.Y = ReadDouble();
		 vector.Z = ReadDouble();
		 return vector;
	  }

	  public virtual void Close() {
		 tokenizer.Complete();
	  }

	  public virtual int Version {
		 get {
			return version;
		 }
	  }

	  /// <summary>
	  /// The fork shares this tokenizer, so it continues from the current position.
	  /// </summary>
	  public virtual SatReaderBase Fork() {
		 return CreateReader( input, parent, version, tokenizer );
	  }

	  public SatEntity this[ int index ] {
		 get {
			return input[ index ];
		 }
	  }

	  public void RegisterEntity( int index, SatEntityHandler handler ) {
		 input.RegisterEntity( index, handler );
	  }

	  public SatSubEntity SubEntity( int index ) {
		 return parent.SubEntity( index );
	  }

	  public void RegisterNextSubEntity( SatSubEntity subEntity ) {
		 parent.RegisterNextSubEntity( subEntity );
	  }

	  /// <summary>
	  /// Returns -1 for every sub-entity without consulting parent.
	  /// </summary>
	  public int SubEntityIndex( SatSubEntity subEntity ) {
		 return -1;
	  }

	  public override string ToString() {
		 return tokenizer.ToString();
	  }

	  #endregion

	  /// <summary>
	  /// Splits a text into whitespace separated tokens.
	  /// </summary>
	  internal class Tokenizer {
		 public const string OpenBrace = "{";
		 public const string CloseBrace = "}";
		 /// <summary>
		 /// Length of the input; pos never moves past it.
		 /// </summary>
		 readonly int stop;
		 readonly string input;
		 /// <summary>
		 /// Index of the next unread character; after each token read it sits past any trailing
		 /// whitespace.
		 /// </summary>
		 int pos;

		 public Tokenizer( string str ) {
			this.input = str;
			this.stop = str.Length;
			this.pos = 0;
			// Skipping leading whitespace leaves pos at the start of a token or at stop.
			consumeSpaces();
		 }

		 void consumeSpaces() {
			while ( pos < stop && Char.IsWhiteSpace( input[ pos ] ) ) {
			   pos++;
			}
		 }

		 public void Complete() {
		 }

		 /// <summary>
		 /// A token ends at whitespace or just before a '#', so "12#" splits into "12" and "#". The
		 /// first character is taken unconditionally, so a token may itself begin with '#'. At the
		 /// end of input the method returns null.
		 /// </summary>
		 internal string NextToken() {
			if ( pos < stop ) {
			   int startPos = pos++;
			   while ( pos < stop && !Char.IsWhiteSpace( input[ pos ] ) && input[ pos ] != '#' ) {
				  pos++;
			   }

			   string token = input.Substring( startPos, pos - startPos );
			   consumeSpaces();
			   return token;
			}
			return null;
		 }

		 /// <summary>
		 /// Takes exactly length characters with no token splitting. A negative length or one
		 /// running past the end returns null and leaves pos unchanged.
		 /// </summary>
		 internal string NextChars( int length ) {
			if ( length >= 0 && pos + length <= stop ) {
			   string token = input.Substring( pos, length );
			   pos += length;
			   consumeSpaces();
			   return token;
			}
			return null;
		 }

		 /// <summary>
		 /// Reads the text up to and including the next record terminator.
		 /// Returns null if no terminator is found.
		 /// </summary>
		 internal string NextRecord() {
			int startPos = pos;

			string token = this.NextToken();

			while ( token != null && !AcisFormat.TerminatorText.Equals( token ) ) {
			   token = this.NextToken();
			}

			if ( token == null ) {
			   return null;
			}

			// skip back to the terminator character
			while ( input[ --this.pos ] != '#' )
			   ;
			// NextToken has already skipped the whitespace after the terminator, so the loop steps
			// pos back onto the '#'. The returned text runs from the start position through that
			// character, and the '#' is still the next thing to be read.
			return input.Substring( startPos, pos - startPos + 1 );
		 }

		 /// <summary>
		 /// Returns '\0' at end of input; TranslateIndex uses it to look ahead without consuming
		 /// anything.
		 /// </summary>
		 internal char PeekChar() {
			if ( pos < stop ) {
			   return input[ pos ];
			}
			return '\u0000';
		 }

		 /// <summary>
		 /// Reads atomically a sub-part bracketed with '{}' braces and returns
		 /// a new tokenizer on the text between the braces.
		 /// </summary>
		 internal Tokenizer ReadBlock() {
			// Braces must be separate tokens. Nesting is counted token by token, and the text
			// between the opening brace and its matching closing brace becomes a new tokenizer.
			// This tokenizer is left just after that closing brace. Reaching the end of input or a
			// terminator token first throws.
			string token = this.NextToken();
			if ( !"{".Equals( token ) ) {
			   throw new SatFormatException( "expected '{' but read " + token );
			}

			int startPos = this.pos;
			int endPos = this.pos;
			int bracesCount = 1;
			while ( bracesCount > 0 ) {
			   endPos = this.pos;
			   token = this.NextToken();
			   if ( "}".Equals( token ) ) {
				  bracesCount--;
			   }
			   else if ( "{".Equals( token ) ) {
				  bracesCount++;
			   }
			   else if ( token == null || AcisFormat.TerminatorText.Equals( token ) ) {
				  throw new SatFormatException( "too many '}', difference is " + bracesCount );
			   }
			}

			return new Tokenizer( input.Substring( startPos, endPos - startPos ) );
		 }

		 /// <summary>
		 /// Shows only the unread remainder of the input.
		 /// </summary>
		 public override string ToString() {
			return this.input.Substring( pos );
		 }
	  }
   }
}
