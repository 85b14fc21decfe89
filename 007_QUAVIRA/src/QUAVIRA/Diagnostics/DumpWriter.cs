using System;
using System.Collections;
using System.IO;
using System.Text;

namespace QUAVIRA.Diagnostics
{
	/// <summary>
	/// Writes the fields of objects as indented "name: value" lines, for reading by a person:
	/// dumpable values and collections nested below their field, streams in hexadecimal.
	/// </summary>
	public class DumpWriter
	{
		private const int BytesPerLine = 16;
		private readonly TextWriter writer_;
		private int indent_;
		private bool lineStarted_;

		/// <summary>
		/// A dump writer that writes to the text writer.
		/// </summary>
		public DumpWriter( TextWriter writer )
		{
			writer_ = writer;
		}

		/// <summary>
		/// Writes a field: a dumpable value or a collection nested below it, a stream in
		/// hexadecimal, anything else after the name.
		/// </summary>
		public void WriteField( string name, object value )
		{
			IDumpable dumpable = value as IDumpable;
			Stream stream = value as Stream;
			ICollection collection = value as ICollection;
			if ( dumpable != null )
			{
				OpenObject( name );
				dumpable.Dump( this );
				CloseObject();
			}
			else if ( stream != null )
			{
				WriteField( name, stream, 0, stream.Length );
			}
			else if ( collection != null && !( value is string ) )
			{
				OpenObject( name + " (" + collection.Count + ")" );
				int index = 0;
				foreach ( object item in collection )
				{
					WriteField( "[" + index++ + "]", item );
				}
				CloseObject();
			}
			else
			{
				WriteLine( "{0}: {1}", name, value ?? "null" );
			}
		}

		/// <summary>
		/// Writes a part of a stream in hexadecimal, 16 bytes a line; the stream's position stays.
		/// </summary>
		public void WriteField( string name, Stream stream, long offset, long length )
		{
			OpenObject( name + " (" + length + " bytes)" );
			if ( stream != null )
			{
				long position = stream.Position;
				stream.Position = offset;
				byte[] buffer = new byte[BytesPerLine];
				for ( long done = 0; done < length; )
				{
					int count = stream.Read( buffer, 0, (int)System.Math.Min( BytesPerLine, length - done ) );
					if ( count <= 0 )
					{
						break;
					}
					WriteLine( "{0:X8}: {1}", done, BitConverter.ToString( buffer, 0, count ).Replace( '-', ' ' ) );
					done += count;
				}
				stream.Position = position;
			}
			CloseObject();
		}

		/// <summary>
		/// Writes a stream in hexadecimal.
		/// </summary>
		public void Write( Stream stream )
		{
			WriteField( string.Empty, stream, 0, stream == null ? 0 : stream.Length );
		}

		/// <summary>
		/// Writes formatted text, continuing the current line.
		/// </summary>
		public void Write( string format, params object[] args )
		{
			StartLine();
			writer_.Write( args.Length == 0 ? format : string.Format( format, args ) );
		}

		/// <summary>
		/// Writes formatted text and ends the line.
		/// </summary>
		public void WriteLine( string format, params object[] args )
		{
			Write( format, args );
			writer_.WriteLine();
			lineStarted_ = false;
		}

		/// <summary>
		/// Starts a nested object: its name, then its fields indented.
		/// </summary>
		public void OpenObject( string name )
		{
			WriteLine( "{0}:", name );
			indent_++;
		}

		/// <summary>
		/// Ends the nested object opened last.
		/// </summary>
		public void CloseObject()
		{
			if ( indent_ > 0 )
			{
				indent_--;
			}
		}

		private void StartLine()
		{
			if ( !lineStarted_ )
			{
				writer_.Write( new string( ' ', indent_ * 2 ) );
				lineStarted_ = true;
			}
		}
	}
}
