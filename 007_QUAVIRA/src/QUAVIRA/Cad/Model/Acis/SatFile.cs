using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// The entities of an ACIS file, read from and written to its text form (SAT) or its binary
	/// form (SAB). A file is the version, the header, the records (each the type of an entity
	/// followed by its fields and a terminator) and an end marker.
	/// </summary>
	public class SatFile : IEntityReader, ISubEntityRegistry {
		/// <summary>
		/// The start of a binary file, before the version.
		/// </summary>
		public const string BinaryMarker = "ACIS BinaryFile";

		private static Dictionary<string, Type> entityTypes_;

		private readonly List<SatEntity> entities_ = new List<SatEntity>();
		private readonly Dictionary<int, SatEntity> entitiesByIndex_ = new Dictionary<int, SatEntity>();
		private readonly Dictionary<int, List<SatEntityHandler>> pendingHandlers_ = new Dictionary<int, List<SatEntityHandler>>();
		private readonly List<SatSubEntity> subEntities_ = new List<SatSubEntity>();
		private SatHeader header_ = new SatHeader();

		/// <summary>
		/// The version the file was read with and is written with, e.g. 700 for 7.0.
		/// </summary>
		public int Version { get; set; } = AcisFormat.AcisVersion7_0;

		/// <summary>
		/// Whether the file is in the binary form.
		/// </summary>
		public bool IsBinary { get; set; }

		public SatHeader Header {
			get { return header_; }
		}

		/// <summary>
		/// The entities in record order.
		/// </summary>
		public IList<SatEntity> Entities {
			get { return entities_; }
		}

		public SatAsmheader Asmheader { get; set; }

		/// <summary>
		/// Reads the file; a record of an unknown type becomes an <see cref="UnknownSatEntity"/>
		/// over the known type its name ends with. Throws <see cref="SatFormatException"/> (or
		/// <see cref="SatEndOfDataException"/>) on data it can't read.
		/// </summary>
		public void Load( Stream stream ) {
			entities_.Clear();
			entitiesByIndex_.Clear();
			pendingHandlers_.Clear();
			subEntities_.Clear();
			header_ = new SatHeader();
			Asmheader = null;
			MemoryStream data = new MemoryStream();
			stream.CopyTo( data );
			byte[] bytes = data.ToArray();
			IsBinary = bytes.Length >= BinaryMarker.Length
				&& Encodings.Ascii.GetString( bytes, 0, BinaryMarker.Length ) == BinaryMarker;
			SatReaderBase reader;
			if ( IsBinary ) {
				data.Position = BinaryMarker.Length;
				Version = StreamHelpers.ReadInt32( data );
				reader = new BinarySatReader( this, this, Version, data );
			}
			else {
				TextSatReader.Tokenizer tokenizer = new TextSatReader.Tokenizer( Encodings.Ascii.GetString( bytes ) );
				string token = tokenizer.NextToken();
				if ( token == null ) {
					throw new SatEndOfDataException();
				}
				int version;
				if ( !int.TryParse( token, out version ) ) {
					throw new SatFormatException( "Invalid SAT version: " + token );
				}
				Version = version;
				if ( version < AcisFormat.AcisVersion1_3_Gate07 ) {
					reader = new TextSatReader( this, this, version, tokenizer );
				}
				else if ( version < AcisFormat.AcisVersion7_0_Gate63 ) {
					reader = new PointerSatReader( this, this, version, tokenizer );
				}
				else {
					reader = new AcisIdReference( this, this, version, tokenizer );
				}
			}
			reader.ReadHeader( header_ );
			for ( int position = 0; ; position++ ) {
				int index = reader.TranslateIndex( position );
				string type = reader.ReadIdentifier();
				if ( type == null ) {
					throw new SatEndOfDataException();
				}
				if ( type == AcisFormat.EndOfAcisDataMarker || type == AcisFormat.EndOfAsmDataMarker ) {
					break;
				}
				SatEntity entity = CreateEntity( type );
				entity.Index = index;
				entities_.Add( entity );
				entitiesByIndex_[ index ] = entity;
				List<SatEntityHandler> handlers;
				if ( pendingHandlers_.TryGetValue( index, out handlers ) ) {
					pendingHandlers_.Remove( index );
					handlers.ForEach( handler => handler( entity ) );
				}
				( (ISatEntity)entity ).ReadFrom( reader );
				entity.RegisterToFile( this );
			}
		}

		/// <summary>
		/// Writes the entities, numbered in their order, in the form and version of
		/// <see cref="IsBinary"/> and <see cref="Version"/>.
		/// </summary>
		public void Save( Stream stream ) {
			subEntities_.Clear();
			for ( int i = 0; i < entities_.Count; i++ ) {
				entities_[ i ].Index = i;
			}
			SatWriterBase writer;
			TextSatWriter textWriter = null;
			if ( IsBinary ) {
				stream.Write( Encodings.Ascii.GetBytes( BinaryMarker ), 0, BinaryMarker.Length );
				StreamHelpers.WriteInt32( stream, Version );
				writer = new BinarySatWriter( this, this, Version, stream );
			}
			else {
				writer = textWriter = new TextSatWriter( this, this, Version );
				writer.WriteInt( Version );
			}
			writer.WriteHeader( header_ );
			foreach ( SatEntity entity in entities_ ) {
				writer.WriteIdentifier( entity.GetTag( Version ) );
				( (ISatEntity)entity ).WriteTo( writer );
			}
			writer.WriteIdentifier( AcisFormat.EndOfAcisDataMarker );
			if ( textWriter != null ) {
				byte[] text = Encodings.Ascii.GetBytes( textWriter.Text );
				stream.Write( text, 0, text.Length );
			}
		}

		SatEntity IEntityReader.this[ int index ] {
			get {
				SatEntity entity;
				entitiesByIndex_.TryGetValue( index, out entity );
				return entity;
			}
		}

		/// <summary>
		/// The handler is called at once when the entity is read, else as soon as it is.
		/// </summary>
		void IEntityReader.RegisterEntity( int index, SatEntityHandler handler ) {
			if ( index < 0 ) {
				return;
			}
			SatEntity entity;
			if ( entitiesByIndex_.TryGetValue( index, out entity ) ) {
				handler( entity );
				return;
			}
			List<SatEntityHandler> handlers;
			if ( !pendingHandlers_.TryGetValue( index, out handlers ) ) {
				pendingHandlers_[ index ] = handlers = new List<SatEntityHandler>();
			}
			handlers.Add( handler );
		}

		SatSubEntity ISubEntityRegistry.SubEntity( int index ) {
			return index >= 0 && index < subEntities_.Count ? subEntities_[ index ] : null;
		}

		void ISubEntityRegistry.RegisterNextSubEntity( SatSubEntity subEntity ) {
			subEntities_.Add( subEntity );
		}

		int ISubEntityRegistry.SubEntityIndex( SatSubEntity subEntity ) {
			return subEntities_.IndexOf( subEntity );
		}

		/// <summary>
		/// An entity of the type, or of the longest known type the name ends with (the name of a
		/// derived type is its own part, '-' and the name of its base) wrapped as unknown.
		/// </summary>
		private static SatEntity CreateEntity( string type ) {
			if ( entityTypes_ == null ) {
				entityTypes_ = FindEntityTypes();
			}
			Type entityType;
			if ( entityTypes_.TryGetValue( type, out entityType ) ) {
				return (SatEntity)Activator.CreateInstance( entityType );
			}
			for ( int dash = type.IndexOf( '-' ); dash >= 0; dash = type.IndexOf( '-', dash + 1 ) ) {
				if ( entityTypes_.TryGetValue( type.Substring( dash + 1 ), out entityType ) ) {
					return new UnknownSatEntity( type, (SatEntity)Activator.CreateInstance( entityType ) );
				}
			}
			return new UnknownSatEntity( type, new SatEntity() );
		}

		/// <summary>
		/// The entity classes that can be created, by the tag names they declare.
		/// </summary>
		private static Dictionary<string, Type> FindEntityTypes() {
			Dictionary<string, Type> types = new Dictionary<string, Type>();
			foreach ( Type type in typeof( SatEntity ).Assembly.GetTypes() ) {
				if ( type.IsAbstract || !typeof( SatEntity ).IsAssignableFrom( type )
					|| type.GetConstructor( Type.EmptyTypes ) == null ) {
					continue;
				}
				foreach ( FieldInfo field in type.GetFields( BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly ) ) {
					if ( field.IsLiteral && field.FieldType == typeof( string ) && field.Name.Contains( "TagName" ) ) {
						string tag = (string)field.GetRawConstantValue();
						if ( !types.ContainsKey( tag ) ) {
							types.Add( tag, type );
						}
					}
				}
			}
			return types;
		}
	}
}
