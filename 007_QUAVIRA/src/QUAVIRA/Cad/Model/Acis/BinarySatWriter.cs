/*
 * Encodes SAT records in binary form: each value goes to the stream as a one-byte DataType tag
 * followed by its payload written through StreamHelpers, while the header begins with three
 * untagged Int32 words. Entity lookup, entity registration and sub-entity calls are passed on to
 * the sat and parent objects given at construction. Fork builds a new writer over the same stream,
 * so output from a fork lands in that stream in call order.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;
using QUAVIRA.Text;
using DataType = QUAVIRA.Cad.Model.Acis.BinarySatReader.DataType;

namespace QUAVIRA.Cad.Model.Acis {
 internal class BinarySatWriter : SatWriterBase, IEntityReader, ISubEntityRegistry {
	  #region Fields

	  /// <summary>
	  /// Entity table used for index lookups and registration; it is passed unchanged to every
	  /// fork.
	  /// </summary>
	  readonly IEntityReader sat;
	  /// <summary>
	  /// Sub-entity registry that the SubEntity, SubEntityIndex and RegisterNextSubEntity calls are
	  /// forwarded to.
	  /// </summary>
	  readonly ISubEntityRegistry parent;
	  /// <summary>
	  /// Format version; it decides whether the header gets its string and double fields and which
	  /// digit count is written.
	  /// </summary>
	  readonly int version;
	  /// <summary>
	  /// Shared output stream; each Write method writes to it directly, and forks write to the same
	  /// instance.
	  /// </summary>
	  readonly Stream stream;

	  #endregion

	  #region Constructors

	  internal BinarySatWriter( IEntityReader sat, ISubEntityRegistry parent, int version,
														 Stream stream ) {
		 this.sat = sat;
		 this.parent = parent;
		 this.version = version;
		 this.stream = stream;
	  }

	  #endregion

	  #region Methods

	  /// <summary>
	  /// Fork calls this factory, so a subclass that overrides it keeps its own type in its forks.
	  /// </summary>
	  protected virtual SatWriterBase CreateWriter( IEntityReader sat,
																				 ISubEntityRegistry parent,
																				 int version, Stream stream ) {
		 return new BinarySatWriter( sat, parent, version, stream );
	  }

	  public virtual void WriteLevel( int level ) {
	  }

	  /// <summary>
	  /// The three raw Int32 words are a literal zero, the entity count and the digit count for the
	  /// version. From version 2.0 gate 28 on, tagged product, version and date strings follow,
	  /// then three tagged doubles.
	  /// </summary>
	  public virtual void WriteHeader( SatHeader header ) {
		 StreamHelpers.WriteInt32( stream, 0 );
		 StreamHelpers.WriteInt32( stream, header.EntityCount );
		 int digits = AcisFormat.GetDigitsForVersion( version );
		 StreamHelpers.WriteInt32( stream, digits );
		 if ( version >= AcisFormat.AcisVersion2_0_Gate28 ) {
			WriteString( header.Product );
			WriteString( header.AcisVersion );
			WriteString( header.GetDate() );
			WriteDouble( header.MmPerUnit );
			WriteDouble( header.AbsoluteResolution );
			WriteDouble( header.NormalResolution );
		 }
	  }

	  public virtual void WritePosition( Point3D point ) {
		 stream.WriteByte( (byte)DataType.Position );
		 StreamHelpers.WriteDouble( stream, point.X );
		 StreamHelpers.WriteDouble( stream, point.Y );
		 StreamHelpers.WriteDouble( stream, point.Z );
	  }

	  public virtual void WriteVector( Vector3D vector ) {
		 stream.WriteByte( (byte)DataType.Vector );
		 StreamHelpers.WriteDouble( stream, vector.X );
		 StreamHelpers.WriteDouble( stream, vector.Y );
		 StreamHelpers.WriteDouble( stream, vector.Z );
	  }

	  public virtual void WriteInt( int i ) {
		 stream.WriteByte( (byte)DataType.Long );
		 StreamHelpers.WriteInt32( stream, i );
	  }

	  public virtual void WritePointer( int i ) {
		 stream.WriteByte( (byte)DataType.Pointer );
		 StreamHelpers.WriteInt32( stream, i );
	  }

	  /// <summary>
	  /// A null entity is encoded as pointer -1; otherwise the entity's Index is written.
	  /// </summary>
	  public virtual void WritePointer( SatEntity e ) {
		 stream.WriteByte( (byte)DataType.Pointer );
		 if ( e == null ) {
			StreamHelpers.WriteInt32( stream, -1 );
		 }
		 else {
			StreamHelpers.WriteInt32( stream, e.Index );
		 }
	  }

	  public virtual void WriteDouble( double d ) {
		 stream.WriteByte( (byte)DataType.Double );
		 StreamHelpers.WriteDouble( stream, d );
	  }

	  /// <summary>
	  /// In binary output, true and false are the subtype bracket tags; WriteSymbol uses the
	  /// separate True and False tags.
	  /// </summary>
	  public virtual void WriteTrue() {
		 stream.WriteByte( (byte)DataType.SubtypeStart );
	  }

	  public virtual void WriteFalse() {
		 stream.WriteByte( (byte)DataType.SubtypeEnd );
	  }

	  /// <summary>
	  /// The width of the length prefix depends on the length. Up to 255 it is one byte under
	  /// ShortCharString, up to 65535 an Int16 under CharString, and above that an Int32 under
	  /// LongCharSring. For example, a 300-character string gets the CharString tag and then 300 as
	  /// an Int16. The ASCII bytes follow with no terminator.
	  /// </summary>
	  public virtual void WriteString( string s ) {
		 int length = s.Length;
		 if ( length <= 255 ) {
			stream.WriteByte( (byte)DataType.ShortCharString );
			stream.WriteByte( (byte)length );
		 }
		 else if ( length <= 65535 ) {
			stream.WriteByte( (byte)DataType.CharString );
			StreamHelpers.WriteInt16( stream, (short)length );
		 }
		 else {
			stream.WriteByte( (byte)DataType.LongCharSring );
			StreamHelpers.WriteInt32( stream, length );
		 }
		 byte[] buffer = Encodings.Ascii.GetBytes( s );
		 stream.Write( buffer, 0, s.Length );
	  }

	  /// <summary>
	  /// Only the True or False tag byte is written; the flag's text form is not stored in binary.
	  /// </summary>
	  public virtual void WriteSymbol( IFlagHolder att ) {
		 if ( att.IsEnabled ) {
			stream.WriteByte( (byte)DataType.True );
		 }
		 else {
			stream.WriteByte( (byte)DataType.False );
		 }
	  }

	  /// <summary>
	  /// meanings and values are ignored here: the raw value is written under the Enum tag, whereas
	  /// the text writer may write a name or an index.
	  /// </summary>
	  public virtual void WriteIdentifier( string[] meanings, int[] values, int value ) {
		 stream.WriteByte( (byte)DataType.Enum );
		 StreamHelpers.WriteInt32( stream, value );
	  }

	  public virtual void WriteIdentifier( string[] meanings, int value ) {
		 WriteIdentifier( meanings, null, value );
	  }

	  /// <summary>
	  /// Splits the identifier at each '-'. Every part except the last is tagged Level2Id and the
	  /// last part Level1Id, each followed by a one-byte length and its ASCII bytes. For example,
	  /// "ref-vt-eye" gives Level2Id 3 "ref", then Level2Id 2 "vt", then Level1Id 3 "eye". An empty
	  /// identifier throws.
	  /// </summary>
	  public virtual void WriteIdentifier( string identifier ) {
		 if ( identifier.Length == 0 ) {
			throw new SatFormatException( StringLookup.GetString( 42448 ) );
		 }

		 byte[] bytes = Encodings.Ascii.GetBytes( identifier );
		 int index = identifier.IndexOf( '-' );
		 int length = index;
		 if ( index == -1 ) {
			length = identifier.Length;
			stream.WriteByte( (byte)DataType.Level1Id );
		 }
		 else {
			stream.WriteByte( (byte)DataType.Level2Id );
		 }

		 stream.WriteByte( (byte)length );
		 stream.Write( bytes, 0, length );

		 while ( index != -1 ) {
			int nextIndex = index + 1;
			index = identifier.IndexOf( '-', nextIndex );

			if ( index == -1 ) {
			   length = identifier.Length - nextIndex;
			   stream.WriteByte( (byte)DataType.Level1Id );
			}
			else {
			   length = index - nextIndex;
			   stream.WriteByte( (byte)DataType.Level2Id );
			}

			stream.WriteByte( (byte)length );
			stream.Write( bytes, nextIndex, length );
		 }
	  }

	  public virtual void WriteEndMarker() {
		 stream.WriteByte( (byte)DataType.Terminator );
	  }

	  public virtual void WriteNewLine() {
	  }

	  /// <summary>
	  /// Replays elements captured while reading unknown records, writing one tagged value per
	  /// element. Each element's dataType decides the cast, so every element must be the matching
	  /// UnknownDataElement&lt;T&gt;. Kinds with no writer here throw, Terminator elements are
	  /// skipped, and allElements set to true always throws.
	  /// </summary>
	  public virtual void WriteUnknownData(
		 List<UnknownDataElementBase> unknownElements, bool allElements ) {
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
					 throw new SatFormatException( StringLookup.GetString( 42420 ) );
				  case DataType.Long: {
					 // Long values are narrowed to int before writing.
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
				  case DataType.False:
					 // True and False are written as their bare tag byte, with no payload.
					 stream.WriteByte( (byte)type );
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
					 // Enum elements come back out under the Enum tag.
					 WriteIdentifier( null, ( (UnknownDataElement<int>)element ).value );
					 break;
				  }
				  case DataType.Terminator:
					 break;
				  default: {
					 throw new SatFormatException( StringLookup.GetString( 42370 ) );
				  }
			   }
			}
		 }
		 else {
			throw new SatFormatException( StringLookup.GetString( 42310 ) );
		 }
	  }

	  public virtual int Version {
		 get {
			return version;
		 }
	  }

	  /// <summary>
	  /// The fork shares this stream, so whatever it writes is appended in call order.
	  /// </summary>
	  public virtual SatWriterBase Fork() {
		 return CreateWriter( sat, parent, version, stream );
	  }

	  public SatEntity this[ int index ] {
		 get {
			return sat[ index ];
		 }
	  }

	  public void RegisterEntity( int index, SatEntityHandler handler ) {
		 sat.RegisterEntity( index, handler );
	  }

	  /// <summary>
	  /// Binary values are self-delimited by their tags, so no separator text is used.
	  /// </summary>
	  public string Delimiter {
		 get {
			return string.Empty;
		 }
	  }

	  public SatSubEntity SubEntity( int index ) {
		 return parent.SubEntity( index );
	  }

	  public int SubEntityIndex( SatSubEntity subEntity ) {
		 return parent.SubEntityIndex( subEntity );
	  }

	  public void RegisterNextSubEntity( SatSubEntity subEntity ) {
		 parent.RegisterNextSubEntity( subEntity );
	  }

	  #endregion
   }
}
