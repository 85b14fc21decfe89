/*
 * Builds SAT text in a StringBuilder. Every value is appended as a token followed by one space,
 * and Text returns everything written so far. Strings carry a length prefix, enums become names or
 * numbers depending on the version, and each end marker is followed by a newline token. Fork
 * creates a writer with its own empty builder, while entity lookups and sub-entity calls go to the
 * shared sat and parent objects.
 */
using System;
using System.Globalization;
using System.Text;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;
using System.Collections.Generic;
using DataType = QUAVIRA.Cad.Model.Acis.BinarySatReader.DataType;

namespace QUAVIRA.Cad.Model.Acis {
 /// <summary>
 /// This class is used to encode ACIS Standard ASCII (SAT) and ACIS Standard Attribute
 /// Text (SAT) files.
 /// </summary>
 class TextSatWriter : SatWriterBase, IEntityReader, ISubEntityRegistry {
	#region Fields
	/// Used to separate individual data elements when outputting a record.
	private const char DataSeparator = ' ';
	public const char NegativeSign = '-';

	// Parent.
	private readonly IEntityReader sat;
	private readonly ISubEntityRegistry parent;
	/// <summary>
	/// Decides the string length prefix, the form of enums and which header fields are written.
	/// </summary>
	private int version;
	/// <summary>
	/// Collects all output in memory; nothing is written to a stream here.
	/// </summary>
	private StringBuilder builder;
	#endregion
	#region Constructors
	/// <summary>
	/// Constructs output in SAT format.
	/// </summary>
	internal TextSatWriter(IEntityReader sat, ISubEntityRegistry parent, int version) {
	 this.sat = sat;
	 this.parent = parent;
	 this.version = version;
	 builder = new StringBuilder();
	}
	#endregion

	/// <summary>
	/// The result ends with the separator that follows the last token.
	/// </summary>
	public string Text {
	 get {
		return builder.ToString();
	 }
	}

	/// <summary>
	/// Appends the specified string to the string to be serialized followed
	/// by a space.
	/// </summary>
	/// <param name="s">The string to be appended.</param>
	protected void AppendToken( string s ) {
	 // The separator is appended after every token, including the last one.
	 builder.Append( s );
	 builder.Append( DataSeparator );
	}

	protected virtual SatWriterBase CreateWriter( IEntityReader sat, ISubEntityRegistry parent, int version ) {
	 return new TextSatWriter( sat, parent, version );
	}

	/// <summary>
	/// Serializes an integer.
	/// </summary>
	/// <param name="i"></param>
	public virtual void WriteInt( int i ) {
	 AppendToken( i.ToString() );
	}

	/// <summary>
	/// Serializes a pointer.
	/// </summary>
	/// <param name="i"></param>
	public virtual void WritePointer( int i ) {
	 AppendToken( StringLookup.GetString( 42932 ) + i.ToString() );
	}

	/// <summary>
	/// A null entity is written with index -1.
	/// </summary>
	public virtual void WritePointer( SatEntity e ) {
	 if ( e == null ) {
		AppendToken( StringLookup.GetString( 42930 ) + (-1).ToString() );
	 }
	 else {
		AppendToken( StringLookup.GetString( 42930 ) + e.Index.ToString() );
	 }
	}

	/// <summary>
	/// Serializes a double.
	/// </summary>
	/// <param name="d"></param>
	public virtual void WriteDouble( double d ) {
	 AppendToken( d.ToString( CultureInfo.InvariantCulture ) );
	}

	public virtual void WriteTrue() {
	 AppendToken( StringLookup.GetString( 42942 ) );
	}

	public virtual void WriteFalse() {
	 AppendToken( StringLookup.GetString( 42928 ) );
	}

	/// <summary>
	/// Serializes a string, preceded by its length.
	/// </summary>
	/// <param name="s"></param>
	public virtual void WriteString( string s ) {
	 // From version 7.0 gate 63, the length token carries an extra prefix from StringLookup. For
	 // example, "abc" writes the prefixed 3 and then abc. The text itself goes out unescaped, and
	 // the reader takes it back by character count.
	 if ( AcisFormat.AcisVersion7_0_Gate63 <= version ) {
		AppendToken( StringLookup.GetString( 42940 ) + s.Length.ToString() );
	 }
	 else {
		AppendToken( s.Length.ToString() );
	 }
	 AppendToken( s );
	}

	/// <summary>
	/// Serializes a symbol.
	/// </summary>
	/// <param name="att"></param>
	public virtual void WriteSymbol( IFlagHolder att ) {
	 // Writes the flag's text form, whereas the binary writer keeps only a True or False tag.
	 AppendToken( att.SelectedText );
	}

	/// <summary>
	/// Serializes an enumerated value.
	/// </summary>
	/// <param name="values">$values[value]</param>
	/// <param name="value">An enumerate value.</param>
	public virtual void WriteIdentifier( string[] meanings, int[] values, int value ) {
	 // From version 1.6 gate 26 on, the name meanings[i] is written where values[i] equals value,
	 // or meanings[value] when values is null. Earlier versions write the position i of value in
	 // values, or value itself. For example, with values {1,4} and value 4, meanings[1] or the
	 // number 1 is written. If values does not contain value, nothing is appended.
	 if ( version >= AcisFormat.AcisVersion1_6_Gate26 ) {
		if ( values != null ) {
		   for ( int i = 0; i < values.Length; i++ ) {
			  if ( values[ i ] == value ) {
				 AppendToken( meanings[ i ] );
				 return;
			  }
		   }
		}
		else {
		   AppendToken( meanings[ value ] );
		}
	 }
	 else {
		/*
       * Find the index of the value within the values array and write the index.
       */
		if ( values != null ) {
		   for ( int i = 0; i < values.Length; i++ ) {
			  if ( value == values[ i ] ) {
				 WriteInt( i );
				 return;
			  }
		   }
		}
		else {
		   WriteInt( value );
		}
	 }
	}

	/// <summary>
	/// Serializes an enumerated value.
	/// </summary>
	/// <param name="values">$values[value]</param>
	/// <param name="value">An enumerate value.</param>
	public virtual void WriteIdentifier( string[] meanings, int value ) {
	 WriteIdentifier( meanings, null, value );
	}

	/// <summary>
	/// Writes the identifier field of an entity.
	/// </summary>
	/// <param name="identifier">An identifier.</param>
	public virtual void WriteIdentifier( string identifier ) {
	 AppendToken( identifier );
	}

	/// <summary>
	/// The end marker token is always followed by a newline token.
	/// </summary>
	public virtual void WriteEndMarker() {
	 AppendToken( StringLookup.GetString( 42938 ) );
	 WriteNewLine();
	}

	public virtual void WriteNewLine() {
	 AppendToken( StringLookup.GetString( 42936 ) );
	}

	/// <summary>
	/// The layout is three integers and a newline. From version 2.0 gate 28 on, three
	/// length-prefixed strings follow, then a newline, three doubles and a final newline.
	/// </summary>
	public virtual void WriteHeader( SatHeader header ) {
	 WriteInt( header.NumberOfRecords );
	 WriteInt( header.EntityCount );
	 int digits = AcisFormat.GetDigitsForVersion( version );
	 WriteInt( digits );
	 WriteNewLine();
	 if ( version >= AcisFormat.AcisVersion2_0_Gate28 ) {
		WriteString( header.Product );
		WriteString( header.AcisVersion );
		WriteString( header.GetDate() );
		WriteNewLine();
		WriteDouble( header.MmPerUnit );
		WriteDouble( header.AbsoluteResolution );
		WriteDouble( header.NormalResolution );
		WriteNewLine();
	 }
	}

	public virtual void WritePosition( Point3D point ) {
	 WriteDouble( point.X );
	 WriteDouble( point.Y );
	 WriteDouble( point.Z );
	}

	public virtual void WriteVector( Vector3D vector ) {
	 WriteDouble( vector.X );
	 WriteDouble( vector.Y );
	 WriteDouble( vector.Z );
	}

	/// <summary>
	/// With allElements false, each element's dataType picks both the cast and the writer, so
	/// elements must be the matching UnknownDataElement&lt;T&gt;. Kinds that have no text form here
	/// throw, and Terminator is skipped. With allElements true, only LongCharSring text and Pointer
	/// elements, the two kinds the text reader builds, are accepted, and text is appended as is
	/// with no length prefix.
	/// </summary>
	public virtual void WriteUnknownData( List<UnknownDataElementBase> unknownElements,
															  bool allElements ) {
	 if ( !allElements ) {
		foreach ( UnknownDataElementBase element in unknownElements ) {
		   DataType type = element.dataType;
		   switch ( type ) {
			  case DataType.Byte:
			  case DataType.Char:
			  case DataType.Short:
			  case DataType.Float:
			  case DataType.Level1Id:
			  case DataType.Level2Id:
			  case DataType.SubtypeStart:
			  case DataType.SubtypeEnd:
				 throw new SatFormatException( StringLookup.GetString( 42917 ) );
			  case DataType.Long: {
				 WriteInt( (int)( (UnknownDataElement<long>)element ).value );
				 break;
			  }
			  case DataType.Double: {
				 WriteDouble( ( (UnknownDataElement<double>)element ).value );
				 break;
			  }
			  case DataType.ShortCharString:
			  case DataType.CharString:
			  case DataType.LongCharSring:
			  case DataType.LiteralCharString: {
				 WriteString( ( (UnknownDataElement<string>)element ).value );
				 break;
			  }
			  case DataType.True:
				 AppendToken( StringLookup.GetString( 42867 ) );
				 break;
			  case DataType.False:
				 AppendToken( StringLookup.GetString( 42865 ) );
				 break;
			  case DataType.Pointer: {
				 WritePointer( ( (UnknownDataElement<int>)element ).value );
				 break;
			  }
			  case DataType.Position: {
				 WritePosition( ( (UnknownDataElement<Point3D>)element ).value );
				 break;
			  }
			  case DataType.Vector: {
				 WriteVector( ( (UnknownDataElement<Vector3D>)element ).value );
				 break;
			  }
			  case DataType.Enum: {
				 // Enum elements are written as plain integers rather than through
				 // WriteIdentifier.
				 WriteInt( ( (UnknownDataElement<int>)element ).value );
				 break;
			  }
			  case DataType.Terminator:
				 break;
			  default: {
				 throw new SatFormatException( StringLookup.GetString( 42879 ) );
			  }
		   }
		}
	 }
	 else {
		foreach ( UnknownDataElementBase element in unknownElements ) {
		   switch ( element.dataType ) {
			  case DataType.LongCharSring: {
				 AppendToken( ( (UnknownDataElement<string>)element ).value );
				 break;
			  }
			  case DataType.Pointer: {
				 WritePointer( ( (UnknownDataElement<int>)element ).value );
				 break;
			  }
			  default: {
				 throw new SatFormatException( StringLookup.GetString( 42804 ) );
			  }
		   }
		}
	 }
	}

	public virtual int Version {
	 get {
		return version;
	 }
	}

	public SatEntity this[ int index ] {
	 get {
		return sat[ index ];
	 }
	}

	public void RegisterEntity( int index, SatEntityHandler handler ) {
	 sat.RegisterEntity( index, handler );
	}

	public SatSubEntity SubEntity( int index ) {
	 return parent.SubEntity( index );
	}

	public void RegisterNextSubEntity( SatSubEntity subEntity ) {
	 parent.RegisterNextSubEntity( subEntity );
	}

	/// <summary>
	/// The fork starts with its own empty builder, so its Text is kept apart from this writer's
	/// Text.
	/// </summary>
	public virtual SatWriterBase Fork() {
	 return CreateWriter( sat, parent, version );
	}

	public int SubEntityIndex( SatSubEntity subEntity ) {
	 return parent.SubEntityIndex( subEntity );
	}
 }
}
