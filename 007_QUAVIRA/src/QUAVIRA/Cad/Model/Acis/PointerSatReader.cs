/*
 * Reads text SAT data in which a pointer token may start with '$'. The prefix is stripped before
 * the integer is parsed, and all other reading is inherited from the text reader.
 */
using System;

namespace QUAVIRA.Cad.Model.Acis {
 /// <summary>
 /// A text reader whose pointers may carry a leading prefix character.
 /// </summary>
 internal class PointerSatReader : TextSatReader {
	public const char PointerPrefix = '$';

	internal PointerSatReader( IEntityReader input, ISubEntityRegistry parent, int version,
								 Tokenizer tokenizer )
	 : base( input, parent, version, tokenizer ) {
	}

	/// <summary>
	/// For example, "$12" and "12" both give 12. A token that is not an integer after stripping is
	/// rethrown as SatFormatException.
	/// </summary>
	public override int ReadPointer() {
	 try {
		string token = ReadToken();
		if ( token[ 0 ] == PointerPrefix ) {
		   token = token.Substring( 1 );
		}
		return Convert.ToInt32( token );
	 }
	 catch ( FormatException e ) {
		throw new SatFormatException( StringLookup.GetString( 42773 ), e );
	 }
	}

	/// <summary>
	/// Overridden so that forks also accept the prefixed pointers.
	/// </summary>
	protected override SatReaderBase CreateReader( IEntityReader input, ISubEntityRegistry parent,
												 int version, Tokenizer tokenizer ) {
	 return new PointerSatReader( input, parent, version, tokenizer );
	}
 }
}
