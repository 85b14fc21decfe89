/*
 * Reads DWF data at two levels: byte- and character-level parsing of an open stream, and page
 * metadata taken from XML entries of a zip package. Builder classes finish loaded objects by
 * resolving handles. DwfStreamReader and DwfTextReader decode little-endian binary values,
 * length-prefixed and quoted strings, and numbers written as text. Each reader reuses one
 * StringBuilder and rewinds a single byte with StepBack so that a delimiter stays for the next
 * call, which needs a seekable stream. DwfPageDescriptor walks a manifest navigator, opens the
 * section entries it names, and fills its fields with the XPath color and rectangle helpers. The
 * two opcode readers give 16- or 32-bit integers and points through one interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.IO.Dwf
{
internal class DwfConstants
{
    public const
        string InvalidFileMessage
        = "Invalid DWF file.";

    public const
        string ManifestVersion
        = "DWF-Manifest:6.0";
}

internal class DwfFlag
{
    private bool enabled;

    public DwfFlag( bool enabled )
    {
        this.enabled = enabled;
    }
    public bool Enabled
    {
        get { return enabled; }
    }
}

/// <summary>
/// Pairs a block with an index and a scale; all three stay writable after construction.
/// </summary>
internal class DwfBlockInstance
{
   private int index;
   private DxfBlock block;
   private double scale;

   public DwfBlockInstance( int index, DxfBlock block, double scale )
   {
      this.index = index;
      this.block = block;
      this.scale = scale;
   }

   public int Index
   {
      get { return index; }
      set { index = value; }
   }

   public DxfBlock Block
   {
      get { return block; }
      set { block = value; }
   }

   public double Scale
   {
      get { return scale; }
      set { scale = value; }
   }
}

/// <summary>
/// Reads from and writes to one stream, in binary and in text form. Every call moves the shared
/// position, and several rewind it by one byte, so the stream must support seeking. ReadString and
/// ReadBytes also use Length.
/// </summary>
[Obsolete( "Replace with DwfBinaryReader/DwfStringReader." )]
internal class DwfStreamReader
{
   private DwfReader owner;
   private Stream stream;
   private Encoding textEncoding = Encoding.ASCII;

   public DwfStreamReader( DwfReader owner, Stream stream )
   {
      this.owner = owner;
      this.stream = stream;
   }

   public DwfReader Owner
   {
      get { return owner; }
   }

   public Stream BaseStream
   {
      get { return stream; }
   }

   public long Position
   {
      get { return stream.Position; }
   }

   public Encoding TextEncoding
   {
      get { return textEncoding; }
      set { textEncoding = value; }
   }

   /// <summary>
   /// Reads one byte and rewinds it, so the next read sees the same byte. At the end of the stream
   /// it throws EndOfStreamException rather than returning a marker.
   /// </summary>
   public byte PeekByte()
   {
      byte result = ReadRawByte();
      StepBack();
      return result;
   }

   /// <summary>
   /// The length comes from the variable-size prefix of ReadCount. The bytes are then taken with
   /// StreamHelpers.ReadExactBytes and decoded as ASCII whatever TextEncoding holds.
   /// </summary>
   public string ReadAsciiString()
   {
      int length = ReadCount();
      return Encoding.ASCII.GetString( StreamHelpers.ReadExactBytes( stream, length ) );
   }

   /// <summary>
   /// Scratch buffer shared by the text and token parsers in this class. Every read that returns
   /// normally clears it, so the next read starts empty. ReadString reuses it for decoded
   /// characters only after ReadToken has cleared it.
   /// </summary>
   private StringBuilder stringBuilder = new StringBuilder();

   /// <summary>
   /// Three forms are accepted after whitespace. The first is a brace, a little-endian Int32
   /// character count, two bytes per character of UTF-16 data, and a closing brace. The second is a
   /// bare token read by ReadToken. The third is a token after a double quote, whose text is then
   /// decoded in groups of four characters.
   /// </summary>
   public string ReadString()
   {
      SkipWhitespace();
      char ch = (char)PeekByte();
      string result;
      if ( ch == '{' )
      {
         ReadRawByte();
         int numCharacters = ReadInt32();
         // The count is checked against half the bytes left after it, so a negative or oversized
         // count fails before any allocation; with 10 bytes left, at most 5 characters pass.
         if ( numCharacters < 0 || numCharacters > (stream.Length - stream.Position) / 2 )
         {
            throw new Exception( StringLookup.GetString( 88142 ) );
         }
         result = Encoding.Unicode.GetString( StreamHelpers.ReadExactBytes( stream, numCharacters << 1 ) ); // 2 bytes per character.
         if ( ReadRawByte() != '}' )
         {
            throw new Exception( StringLookup.GetString( 88142 ) );
         }
      }
      else
      {
         if ( ch == '"' )
         {
            ReadRawByte();
         }

         result = ReadToken();
         if ( ch == '"' )
         {
            // Each decoded character uses exactly four token characters, so a length that is not a
            // multiple of four is rejected.
            if ( result.Length % 4 != 0 )
            {
               throw new Exception( StringLookup.GetString( 88142 ) );
            }

            int i = 0;
            while ( i < result.Length )
            {
               // Each token character is taken as an offset from '0', and the four values are
               // packed lowest first with b0 in the low byte. The characters 1,0,0,0 give
               // character code 1, and 0,1,0,0 give 256.
               uint b0 = (uint)result[i++] - '0';
               uint b1 = (uint)result[i++] - '0';
               uint b2 = (uint)result[i++] - '0';
               uint b3 = (uint)result[i++] - '0';
               char ch2 = (char)(unchecked((int)(b3 << 24)) | (int)(b2 << 16) | (int)(b1 << 8) | b0);
               stringBuilder.Append( ch2 );
            }

            result = stringBuilder.ToString();
            stringBuilder.Clear();
         }
      }

      return result;
   }

   private const
      char TokenSingleQuote = '\'';

   private const
      char TokenDoubleQuote = '"';

   /// <summary>
   /// Collects characters until whitespace or ')' outside quotes. A leading single or double quote
   /// starts a quoted token, which ends at the same quote and is returned without either quote.
   /// Outside quotes, '(' or '{' throws, and so does any quote after the first character. Because
   /// ReadRawByte is used, a token that runs into the end of the stream throws
   /// EndOfStreamException. After 65537 loop passes, whatever has been gathered is returned.
   /// </summary>
   private string ReadToken()
   {
      char ch = (char)ReadRawByte();
      char c = '\0';
      bool inQuote = false;
      int i = 0;
      do
      {
         stringBuilder.Append( ch );
         switch ( ch )
         {
            case TokenSingleQuote:
            case TokenDoubleQuote:
               if ( inQuote )
               {
                  if ( ch == c )
                  {
                     // The closing quote was already appended, so it is cut off here. A quote of
                     // the other kind inside the token stays as text, and the byte after the
                     // closing quote is left unread.
                     string result = stringBuilder.ToString( 0, stringBuilder.Length - 1 );
                     stringBuilder.Clear();
                     return result;
                  }
               }
               else if ( i == 0 )
               {
                  c = ch;
                  inQuote = true;
                  stringBuilder.Remove( stringBuilder.Length - 1, 1 );
               }
               else if ( !inQuote )
               {
                  throw new Exception( StringLookup.GetString( 88127 ) );
               }

               break;
            case ' ':
            case '\n':
            case '\r':
            case '\t':
            case ')':
               if ( !inQuote )
               {
                  // The delimiter is pushed back onto the stream and trimmed from the buffer, so
                  // callers can test for ')' next.
                  StepBack();
                  string result = stringBuilder.ToString( 0, stringBuilder.Length - 1 );
                  stringBuilder.Clear();
                  return result;
               }
               break;
            case '(':
            case '{':
               if ( !inQuote )
               {
                  throw new Exception( StringLookup.GetString( 88127 ) );
               }
               break;
            // The backslash is dropped and the following byte is kept whatever it is, even a
            // delimiter or a quote, because the switch does not look at it.
            case '\\':
               stringBuilder.Remove( stringBuilder.Length - 1, 1 );
               ch = (char)ReadRawByte();
               stringBuilder.Append( ch );
               break;
         }
         ch = (char)ReadRawByte();
         i++;
      } while ( i <= 65536 );
      string str = stringBuilder.ToString();
      stringBuilder.Clear();
      return str;
   }

   /// <summary>
   /// A nonzero first byte is the count itself, from 1 to 255. A zero byte means 256 plus the
   /// following 16-bit value, so 0 followed by 10 gives 266, and counts up to 65791 can be written.
   /// </summary>
   public int ReadCount()
   {
      int count = 0;
      count = StreamHelpers.ReadRequiredByte( stream );
      if ( count == 0 )
      {
         count = 256 + StreamHelpers.ReadUInt16( stream );
      }

      return count;
   }

   /// <summary>
   /// Unlike Stream.ReadByte, this throws EndOfStreamException at the end instead of returning -1.
   /// </summary>
   public byte ReadRawByte()
   {
      int i = stream.ReadByte();
      if ( i < 0 )
      {
         throw new EndOfStreamException();
      }

      return (byte)i;
   }

   /// <summary>
   /// The remaining-length check needs a stream that reports Length. A read that returns fewer
   /// bytes than asked also throws.
   /// </summary>
   public byte[] ReadBytes( int numBytes )
   {
      if ( numBytes < 0 || numBytes > stream.Length - stream.Position )
      {
         throw new EndOfStreamException();
      }

      byte[] bytes = new byte[numBytes];
      if ( stream.Read( bytes, 0, numBytes ) < numBytes )
      {
         throw new EndOfStreamException();
      }

      return bytes;
   }

   /// <summary>
   /// Reads two bytes and decodes them with LittleEndianBitConverter. The fixed-width readers and
   /// writers below follow the same pattern with 2, 4 or 8 bytes.
   /// </summary>
   public short ReadInt16()
   {
      byte[] bytes = new byte[2];
      stream.Read( bytes, 0, 2 );
      return LittleEndianBitConverter.ToInt16( bytes, 0 );
   }

   public void WriteInt16( short n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 2 );
   }

   public ushort ReadUInt16()
   {
      byte[] bytes = new byte[2];
      stream.Read( bytes, 0, 2 );
      return LittleEndianBitConverter.ToUInt16( bytes, 0 );
   }

   public void WriteUInt16( ushort n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 2 );
   }

   public int ReadInt32()
   {
      byte[] bytes = new byte[4];
      stream.Read( bytes, 0, 4 );
      return LittleEndianBitConverter.ToInt32( bytes, 0 );
   }

   public float ReadSingle()
   {
      byte[] bytes = new byte[4];
      stream.Read( bytes, 0, 4 );
      return LittleEndianBitConverter.ToSingle( bytes, 0 );
   }

   public double ReadDouble()
   {
      byte[] bytes = new byte[8];
      stream.Read( bytes, 0, 8 );
      return LittleEndianBitConverter.ToDouble( bytes, 0 );
   }

   public void WriteInt32( int n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 4 );
   }

   public uint ReadUInt32()
   {
      byte[] bytes = new byte[4];
      stream.Read( bytes, 0, 4 );
      return LittleEndianBitConverter.ToUInt32( bytes, 0 );
   }

   public void WriteUInt32( uint n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 4 );
   }

   public long ReadInt64()
   {
      byte[] bytes = new byte[8];
      stream.Read( bytes, 0, 8 );
      return LittleEndianBitConverter.ToInt64( bytes, 0 );
   }

   public void WriteInt64( long n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 8 );
   }

   public ulong ReadUInt64()
   {
      byte[] bytes = new byte[8];
      stream.Read( bytes, 0, 8 );
      return LittleEndianBitConverter.ToUInt64( bytes, 0 );
   }

   public void WriteUInt64( ulong n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 8 );
   }

   public void WriteSingle( float n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 4 );
   }

   public void WriteDouble( double n )
   {
      byte[] bytes = LittleEndianBitConverter.GetBytes( n );
      stream.Write( bytes, 0, 8 );
   }

   /// <summary>
   /// C# evaluates arguments left to right, so the first Int16 is X and the second is Y;
   /// ReadIntPoint and ReadTextPoint follow the same order.
   /// </summary>
   public Point2D ReadShortPoint()
   {
      return new Point2D( ReadInt16(), ReadInt16() );
   }

   public Point2D ReadIntPoint()
   {
      return new Point2D( ReadInt32(), ReadInt32() );
   }

   /// <summary>
   /// Maps 0..65535 onto 0..2π radians; 16384 gives about 1.5708, a quarter turn.
   /// </summary>
   public double ReadAngle16()
   {
      return 2d * System.Math.PI * ReadUInt16() / 65535d;
   }

   /// <summary>
   /// Applies the same 65535 divisor to a signed 32-bit value. So 65535 is one full turn, negative
   /// values give negative angles, and larger values go past 2π.
   /// </summary>
   public double ReadAngle32()
   {
      return 2d * System.Math.PI * ReadInt32() / 65535d;
   }

   /// <summary>
   /// Accepts an optional leading minus followed by digits. The first non-digit byte ends the
   /// number and is consumed, not stepped back. In "10 20" the space is used up, so the second call
   /// in ReadTextPoint starts at '2'. A lone '-' throws, and values beyond the Int32 range make
   /// Int32.Parse throw OverflowException.
   /// </summary>
   public int ReadTextInt()
   {
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      if ( !char.IsDigit( ch ) && ch != '-' )
      {
         throw new Exception( StringLookup.GetString( 88096 ) );
      }

      stringBuilder.Append( ch );
      int digitCount = char.IsDigit( ch ) ? 1 : 0;
      // At the end of the stream ReadByte returns -1, which becomes the non-digit character U+FFFF
      // and ends the loop.
      while ( char.IsDigit( ch = (char)stream.ReadByte() ) )
      {
         stringBuilder.Append( ch );
         digitCount++;
      }

      if ( digitCount == 0 )
      {
         throw new Exception( StringLookup.GetString( 88096 ) );
      }

      int result = Int32.Parse( stringBuilder.ToString() );
      stringBuilder.Clear();
      return result;
   }

   /// <summary>
   /// Takes digits only, with no sign and no leading whitespace skipped. The terminating byte is
   /// consumed as in ReadTextInt, and a value with no digits throws.
   /// </summary>
   public uint ReadTextUInt()
   {
      char ch;
      while ( char.IsDigit( ch = (char)stream.ReadByte() ) )
      {
         stringBuilder.Append( ch );
      }

      if ( stringBuilder.Length == 0 )
      {
         throw new Exception( StringLookup.GetString( 88095 ) );
      }

      uint result = UInt32.Parse( stringBuilder.ToString() );
      stringBuilder.Clear();
      return result;
   }

   public Point2D ReadTextPoint()
   {
      return new Point2D( ReadTextInt(), ReadTextInt() );
   }

   /// <summary>
   /// Scales by Int32.MaxValue, so 2147483647 is 2π and 536870912 is about π/2; negative values
   /// give negative angles.
   /// </summary>
   public double ReadTextAngle()
   {
      return 2d * System.Math.PI * ReadTextInt() / 2147483647d;
   }

   /// <summary>
   /// Gathers digits, '.', 'E', 'e' and '-' in any order, then steps back so the terminator stays
   /// unread; "1.5e-3)" gives 0.0015 with ')' next. A '+' ends the number, and a run such as "1-2"
   /// reaches Single.Parse and throws FormatException. ReadRawByte makes the end of the stream
   /// throw.
   /// </summary>
   public float ReadTextFloat()
   {
      char ch;
      while ( char.IsDigit( ch = (char)ReadRawByte() ) ||
          ch == '.' ||
          ch == 'E' ||
          ch == 'e' ||
          ch == '-' )
      {
         stringBuilder.Append( ch );
      }

      StepBack();
      if ( stringBuilder.Length == 0 )
      {
         throw new Exception( StringLookup.GetString( 88078 ) );
      }

      float result = Single.Parse( stringBuilder.ToString(), CultureInfo.InvariantCulture );
      stringBuilder.Clear();
      return result;
   }

   /// <summary>
   /// Reads letters and digits, and the first other character must be whitespace or ')', which is
   /// stepped back. If that character comes first, the result is an empty string. Any other
   /// terminator throws, with that character in the message.
   /// </summary>
   public string ReadTextWord()
   {
      char ch = (char)ReadRawByte();
      for ( ; char.IsLetter( ch ) || char.IsDigit( ch ); ch = (char)ReadRawByte() )
      {
         stringBuilder.Append( ch );
      }

      if ( !char.IsWhiteSpace( ch ) && ch != ')' )
      {
         throw new Exception( StringLookup.GetString( 88575 ) + ch + StringLookup.GetString( 88528 ) );
      }

      StepBack();
      string result = stringBuilder.ToString();
      stringBuilder.Clear();
      return result;
   }

   /// <summary>
   /// Skips whitespace first. A value that starts with a single quote runs to the closing quote,
   /// honours backslash escapes, and must then be followed by ')' after optional whitespace. An
   /// unquoted value runs to ')' and keeps any spaces inside it. In both cases ')' is stepped back
   /// for the caller, so "'a\'b' )" gives a'b. Reaching the end of the stream first throws.
   /// </summary>
   public string ReadQuotedToken()
   {
      SkipWhitespace();
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      bool inQuote = ch == TokenSingleQuote;
      if ( !inQuote )
      {
         stringBuilder.Append( ch );
      }

      while ( (code = stream.ReadByte()) >= 0 )
      {
         ch = (char)code;
         if ( inQuote )
         {
            if ( ch == '\\' ) // Escape character, take next character as is.
            {
               code = stream.ReadByte();
               if ( code < 0 )
               {
                  throw new EndOfStreamException();
               }

               ch = (char)code;
            }
            else if ( ch == TokenSingleQuote )
            {
               // Only whitespace may come between the closing quote and ')'; anything else is
               // rejected.
               SkipWhitespace();
               ch = (char)stream.ReadByte();
               if ( ch != ')' )
               {
                  throw new Exception( StringLookup.GetString( 88497 ) );
               }

               string result = stringBuilder.ToString();
               stringBuilder.Clear();
               StepBack();
               return result;
            }
         }
         else if ( ch == ')' )
         {
            string result = stringBuilder.ToString();
            stringBuilder.Clear();
            StepBack();
            return result;
         }

         stringBuilder.Append( ch );
      }

      throw new Exception( StringLookup.GetString( 88497 ) );
   }

   /// <summary>
   /// Works like ReadQuotedToken, with two differences: an unquoted value also stops at whitespace,
   /// and a quoted value needs no ')' after it.
   /// </summary>
   public string ReadUnquotedToken()
   {
      SkipWhitespace();
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      bool inQuote = ch == TokenSingleQuote;
      if ( !inQuote )
      {
         stringBuilder.Append( ch );
      }

      while ( (code = stream.ReadByte()) >= 0 )
      {
         ch = (char)code;
         if ( inQuote )
         {
            if ( ch == '\\' ) // Escape character, take next character as is.
            {
               code = stream.ReadByte();
               if ( code < 0 )
               {
                  throw new EndOfStreamException();
               }

               ch = (char)code;
            }
            else if ( ch == TokenSingleQuote )
            {
               string result = stringBuilder.ToString();
               stringBuilder.Clear();
               return result; // Note: doesn't rewind after quote.
            }
         }
         else if ( char.IsWhiteSpace( ch ) || ch == ')' )
         {
            string result = stringBuilder.ToString();
            stringBuilder.Clear();
            StepBack();
            return result;
         }

         stringBuilder.Append( ch );
      }

      throw new Exception( StringLookup.GetString( 88481 ) );
   }

   /// <summary>
   /// Requires a leading single quote and honours backslash escapes. After the closing quote it
   /// skips whitespace, leaving the stream at the next non-blank byte; no ')' is required.
   /// </summary>
   public string ReadQuotedString()
   {
      SkipWhitespace();
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      if ( ch != TokenSingleQuote )
      {
         throw new Exception( StringLookup.GetString( 88465 ) );
      }

      while ( (code = stream.ReadByte()) >= 0 )
      {
         ch = (char)code;
         if ( ch == TokenSingleQuote )
         {
            SkipWhitespace();
            string result = stringBuilder.ToString();
            stringBuilder.Clear();
            return result;
         }
         else if ( ch == '\\' )
         {
            code = stream.ReadByte();
            if ( code < 0 )
            {
               throw new EndOfStreamException();
            }

            ch = (char)code;
         }

         stringBuilder.Append( ch );
      }

      throw new Exception( StringLookup.GetString( 88465 ) );
   }

   /// <summary>
   ///    Skip all upcoming whitespace, but leave one non-white space character available for consumption.
   /// </summary>
   public void SkipWhitespace()
   {
      char ch;

      ushort code;
      // NUL bytes are skipped like whitespace. The loop always reads one byte past the run, and
      // StepBack returns that byte to the stream.
      do
      {
         code = (ushort)stream.ReadByte();
         ch = (char)code;
      } while ( code >= 0 && (ch == '\0' || char.IsWhiteSpace( ch ) ) );

      StepBack();
   }

   /// <summary>
   /// Moves back exactly one byte by setting Position, so the stream must be seekable and the
   /// previous read must have taken a byte.
   /// </summary>
   public void StepBack()
   {
      stream.Position--;
   }
}

/// <summary>
/// Holds the owner and stream for derived readers such as DwfTextReader. It gives them the
/// whitespace skipping and one-byte rewind their parsers build on, with the same behaviour as the
/// matching DwfStreamReader methods.
/// </summary>
internal abstract class DwfReaderBase
{
   /// <summary>
   /// All upcoming whitespace, but leave one non-white space character available for consumption.
   /// </summary>
   public void SkipWhitespace()
   {
      char ch;

      ushort code;
      do
      {
         code = (ushort)stream.ReadByte();
         ch = (char)code;
      } while ( code >= 0 && (ch == '\0' || char.IsWhiteSpace( ch ) ) );

      StepBack();
   }

   public void StepBack()
   {
      stream.Position--;
   }

   protected DwfReader owner;
   protected Stream stream;

   protected DwfReaderBase( DwfReader owner, Stream stream )
   {
      this.owner = owner;
      this.stream = stream;
   }

   public Stream BaseStream
   {
      get { return stream; }
   }
}

/// <summary>
/// Text-form parser whose methods follow the rules of the matching DwfStreamReader methods. ReadInt
/// matches ReadTextInt, ReadUInt matches ReadTextUInt, and the three token and string readers match
/// their namesakes. It keeps its own StringBuilder, cleared after each successful read.
/// </summary>
internal class DwfTextReader : DwfReaderBase
{
   private const
      char TokenSingleQuote = '\'';

   private StringBuilder stringBuilder = new StringBuilder();

   public DwfTextReader( DwfReader owner, Stream stream ) : base( owner, stream )
   {
   }

   /// <summary>
   /// The byte after the last digit is consumed, so a single separator before the next field is
   /// already used up.
   /// </summary>
   public int ReadInt()
   {
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      if ( !char.IsDigit( ch ) && ch != '-' )
      {
         throw new Exception( StringLookup.GetString( 88449 ) );
      }

      stringBuilder.Append( ch );
      int digitCount = char.IsDigit( ch ) ? 1 : 0;
      while ( char.IsDigit( ch = (char)stream.ReadByte() ) )
      {
         stringBuilder.Append( ch );
         digitCount++;
      }

      if ( digitCount == 0 )
      {
         throw new Exception( StringLookup.GetString( 88449 ) );
      }

      int result = Int32.Parse( stringBuilder.ToString() );
      stringBuilder.Clear();
      return result;
   }

   public uint ReadUInt()
   {
      char ch;
      while ( char.IsDigit( ch = (char)stream.ReadByte() ) )
      {
         stringBuilder.Append( ch );
      }

      if ( stringBuilder.Length == 0 )
      {
         throw new Exception( StringLookup.GetString( 88426 ) );
      }

      uint result = UInt32.Parse( stringBuilder.ToString() );
      stringBuilder.Clear();
      return result;
   }

   /// <summary>
   /// On success ')' is left unread, so the caller can check for it and consume it as the end of
   /// the enclosing group.
   /// </summary>
   public string ReadQuotedToken()
   {
      SkipWhitespace();
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      bool inQuote = ch == TokenSingleQuote;
      if ( !inQuote )
      {
         stringBuilder.Append( ch );
      }

      while ( (code = stream.ReadByte()) >= 0 )
      {
         ch = (char)code;
         if ( inQuote )
         {
            if ( ch == '\\' ) // Escape character, take next character as is.
            {
               code = stream.ReadByte();
               if ( code < 0 )
               {
                  throw new EndOfStreamException();
               }

               ch = (char)code;
            }
            else if ( ch == TokenSingleQuote )
            {
               SkipWhitespace();
               ch = (char)stream.ReadByte();
               if ( ch != ')' )
               {
                  throw new Exception( StringLookup.GetString( 88398 ) );
               }

               string result = stringBuilder.ToString();
               stringBuilder.Clear();
               StepBack();
               return result;
            }
         }
         else if ( ch == ')' )
         {
            string result = stringBuilder.ToString();
            stringBuilder.Clear();
            StepBack();
            return result;
         }

         stringBuilder.Append( ch );
      }

      throw new Exception( StringLookup.GetString( 88398 ) );
   }

   public string ReadUnquotedToken()
   {
      SkipWhitespace();
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      bool inQuote = ch == TokenSingleQuote;
      if ( !inQuote )
      {
         stringBuilder.Append( ch );
      }

      while ( (code = stream.ReadByte()) >= 0 )
      {
         ch = (char)code;
         if ( inQuote )
         {
            if ( ch == '\\' ) // Escape character, take next character as is.
            {
               code = stream.ReadByte();
               if ( code < 0 )
               {
                  throw new EndOfStreamException();
               }

               ch = (char)code;
            }
            else if ( ch == TokenSingleQuote )
            {
               string result = stringBuilder.ToString();
               stringBuilder.Clear();
               return result; // Note: doesn't rewind after quote.
            }
         }
         else if ( char.IsWhiteSpace( ch ) || ch == ')' )
         {
            string result = stringBuilder.ToString();
            stringBuilder.Clear();
            StepBack();
            return result;
         }

         stringBuilder.Append( ch );
      }

      throw new Exception( StringLookup.GetString( 88640 ) );
   }

   public string ReadQuotedString()
   {
      SkipWhitespace();
      int code = stream.ReadByte();
      if ( code < 0 )
      {
         throw new EndOfStreamException();
      }

      char ch = (char)code;
      if ( ch != TokenSingleQuote )
      {
         throw new Exception( StringLookup.GetString( 88988 ) );
      }

      while ( (code = stream.ReadByte()) >= 0 )
      {
         ch = (char)code;
         if ( ch == TokenSingleQuote )
         {
            SkipWhitespace();
            string result = stringBuilder.ToString();
            stringBuilder.Clear();
            return result;
         }
         else if ( ch == '\\' )
         {
            code = stream.ReadByte();
            if ( code < 0 )
            {
               throw new EndOfStreamException();
            }

            ch = (char)code;
         }

         stringBuilder.Append( ch );
      }

      throw new Exception( StringLookup.GetString( 88988 ) );
   }
}

internal static class DwfXPathExtensions
{
   /// <summary>
   /// Parses an attribute of three space-separated integers, each from 0 to 255, and passes them to
   /// ArgbColor in that order. A missing or empty attribute gives null, and so does a value that
   /// splits into another count, such as "255  0 0" with a double space. A part like 256 makes
   /// byte.Parse throw.
   /// </summary>
   public static ArgbColor? ReadColor( this XPathNavigator navigator, string attributeName )
   {
      string value = navigator.GetAttribute( attributeName, String.Empty );
      if ( !String.IsNullOrEmpty( value ) )
      {
         string[] parts = value.Split( ' ' );
         if ( parts.Length == 3 )
         {
            return new ArgbColor( (int)byte.Parse( parts[0] ), (int)byte.Parse( parts[1] ), (int)byte.Parse( parts[2] ) );
         }
      }

      return null;
   }

   /// <summary>
   /// Needs exactly four space-separated numbers in invariant culture, passed to Rectangle2D in
   /// attribute order. Other counts give null, and non-numeric parts throw.
   /// </summary>
   public static Rectangle2D? ReadRectangle( this XPathNavigator navigator, string attributeName )
   {
      string value = navigator.GetAttribute( attributeName, String.Empty );
      if ( !String.IsNullOrEmpty( value ) )
      {
         string[] parts = value.Split( ' ' );
         if ( parts.Length == 4 )
         {
            return new Rectangle2D(
               Double.Parse( parts[0], CultureInfo.InvariantCulture ),
               Double.Parse( parts[1], CultureInfo.InvariantCulture ),
               Double.Parse( parts[2], CultureInfo.InvariantCulture ),
               Double.Parse( parts[3], CultureInfo.InvariantCulture ) );
         }
      }

      return null;
   }
}

/// <summary>
/// Holds page metadata collected from a DWF package. ReadManifest takes the title from the manifest
/// and hands matching entries to ReadSectionFiles, which fills the other fields from an XML entry
/// inside the archive.
/// </summary>
internal class DwfPageDescriptor
{
   private bool hasContent;
   private string title;
   private string name;
   private int number;
   /// <summary>
   /// Stays null when the attribute is absent or does not split into three parts.
   /// </summary>
   private ArgbColor? backgroundColor;
   private string units;
   private double scaleX;
   private double scaleY;
   private ArgbColor? foregroundColor;
   private Rectangle2D? clipBox;
   private string description;

   public string Description
   {
      get { return description; }
      set { description = value; }
   }

   public bool HasContent
   {
      get { return hasContent; }
      set { hasContent = value; }
   }

   public string Title
   {
      get { return title; }
      set { title = value; }
   }

   public string Name
   {
      get { return name; }
      set { name = value; }
   }

   public int Number
   {
      get { return number; }
      set { number = value; }
   }

   public ArgbColor? BackgroundColor
   {
      get { return backgroundColor; }
      set { backgroundColor = value; }
   }

   public string Units
   {
      get { return units; }
      set { units = value; }
   }

   public double ScaleX
   {
      get { return scaleX; }
      set { scaleX = value; }
   }

   public double ScaleY
   {
      get { return scaleY; }
      set { scaleY = value; }
   }

   public ArgbColor? ForegroundColor
   {
      get { return foregroundColor; }
      set { foregroundColor = value; }
   }

   public Rectangle2D? ClipBox
   {
      get { return clipBox; }
      set { clipBox = value; }
   }

   public Dictionary<string, string> Properties
   {
      get { return properties; }
      set { properties = value; }
   }

   /// <summary>
   /// Starts empty and is filled only by ReadSectionFiles; replacing it through the setter drops
   /// what was read.
   /// </summary>
   private Dictionary<string, string> properties = new Dictionary<string, string>();

   /// <summary>
   /// Moves down two levels from the caller's position and visits every sibling at the second
   /// level. It reads the title from one matching element and the section files from another;
   /// either may appear zero or several times, and later matches overwrite earlier fields. If the
   /// first child is missing, nothing is read and the navigator stays put.
   /// </summary>
   internal void ReadManifest( ZipArchive archive, XPathNavigator manifestNavigator )
   {
      if ( manifestNavigator.MoveToChild( StringLookup.GetString( 75751 ), manifestNavigator.NamespaceURI ) )
      {
         if ( manifestNavigator.MoveToChild( StringLookup.GetString( 75670 ), manifestNavigator.NamespaceURI ) )
         {
            do
            {
               string objectDefClass = manifestNavigator.GetAttribute( StringLookup.GetString( 75677 ), String.Empty );
               string objectDefId = manifestNavigator.GetAttribute( StringLookup.GetString( 75606 ), String.Empty );
               if ( objectDefClass == StringLookup.GetString( 75601 ) &&
                   objectDefId == StringLookup.GetString( 75595 ) )
               {
                  title = manifestNavigator.GetAttribute( StringLookup.GetString( 75577 ), String.Empty );
               }
               else if ( objectDefClass == StringLookup.GetString( 75556 ) &&
                   objectDefId == StringLookup.GetString( 75561 ) )
               {
                  // The same navigator is passed along, and ReadSectionFiles only reads its
                  // attributes, so the sibling loop goes on from the same element.
                  ReadSectionFiles( archive, manifestNavigator );
               }
            } while ( manifestNavigator.MoveToNext() );
            // Each move back up mirrors a MoveToChild that succeeded, so the caller's navigator
            // ends where it began.
            if ( !manifestNavigator.MoveToParent() )
            {
               throw new Exception( StringLookup.GetString( 75536 ) );
            }
         }
         if ( !manifestNavigator.MoveToParent() )
         {
            throw new Exception( StringLookup.GetString( 75536 ) );
         }
      }
   }

   /// <summary>
   /// The entry path comes from an attribute of the current element, and if the archive has no such
   /// entry the descriptor is left unchanged. Otherwise the entry is parsed as its own XML
   /// document, and fields are read only when its root element has the expected name.
   /// </summary>
   private void ReadSectionFiles( ZipArchive archive, XPathNavigator filesNavigator )
   {
      string fileInfoPath = filesNavigator.GetAttribute( StringLookup.GetString( 75534 ), String.Empty );
      ZipArchiveEntry fileInfoEntry = archive.GetEntry( fileInfoPath );
      if ( fileInfoEntry != null )
      {
         using ( Stream fileInfoStream = fileInfoEntry.Open() )
         {
            // DTDs are ignored and no XmlResolver is set, so parsing loads nothing beyond the
            // entry itself.
            XPathDocument fileInfoDocument = new XPathDocument( XmlReader.Create( fileInfoStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null } ) );
            XPathNavigator fileInfoNavigator = fileInfoDocument.CreateNavigator();
            if ( !fileInfoNavigator.MoveToFirstChild() )
            {
               throw new Exception( StringLookup.GetString( 75529 ) );
            }

            if ( fileInfoNavigator.LocalName == StringLookup.GetString( 88245 ) )
            {
               name = fileInfoNavigator.GetAttribute( StringLookup.GetString( 88240 ), String.Empty );
               string fileNumber = fileInfoNavigator.GetAttribute( StringLookup.GetString( 88251 ), String.Empty );
               if ( !String.IsNullOrEmpty( fileNumber ) )
               {
                  // Parsed with the current culture; a non-numeric value throws, and an absent one
                  // leaves the earlier number in place.
                  number = int.Parse( fileNumber );
               }
               backgroundColor = fileInfoNavigator.ReadColor( StringLookup.GetString( 88225 ) );
               hasContent = true;
               // Here the scale attributes must be present and numeric, because GetAttribute
               // returns an empty string for a missing attribute and Double.Parse throws
               // FormatException on it. The foreground color uses the same attribute name as the
               // background, but is read on this child.
               if ( fileInfoNavigator.MoveToChild( StringLookup.GetString( 88235 ), fileInfoNavigator.NamespaceURI ) )
               {
                  units = fileInfoNavigator.GetAttribute( StringLookup.GetString( 88213 ), String.Empty );
                  scaleX = Double.Parse( fileInfoNavigator.GetAttribute( StringLookup.GetString( 88223 ), String.Empty ), CultureInfo.InvariantCulture );
                  scaleY = Double.Parse( fileInfoNavigator.GetAttribute( StringLookup.GetString( 88217 ), String.Empty ), CultureInfo.InvariantCulture );
                  foregroundColor = fileInfoNavigator.ReadColor( StringLookup.GetString( 88225 ) );
                  clipBox = fileInfoNavigator.ReadRectangle( StringLookup.GetString( 88194 ) );

                  // Returns to the root, so the next child search starts from the same element.
                  if ( !fileInfoNavigator.MoveToParent() )
                  {
                     throw new Exception( StringLookup.GetString( 75529 ) );
                  }
               }
               // Descends two levels to a list of elements. Only those whose attribute under one
               // lookup name has the matching value are kept, and one particular name is also
               // copied to Description.
               if ( fileInfoNavigator.MoveToChild( StringLookup.GetString( 88205 ), fileInfoNavigator.NamespaceURI ) &&
                   fileInfoNavigator.MoveToChild( StringLookup.GetString( 88178 ), fileInfoNavigator.NamespaceURI ) )
               {
                  do
                  {
                     if ( fileInfoNavigator.GetAttribute( StringLookup.GetString( 88185 ), string.Empty )
                         == StringLookup.GetString( 88160 ) )
                     {
                        string propName = fileInfoNavigator.GetAttribute( StringLookup.GetString( 88240 ), string.Empty );
                        string propValue = fileInfoNavigator.GetAttribute( StringLookup.GetString( 88144 ), string.Empty );
                        if ( propName == StringLookup.GetString( 88154 ) )
                        {
                           description = propValue;
                        }

                        // Stored for every matching element, including the one copied to
                        // Description; a repeated name replaces the earlier value.
                        properties[propName] = propValue;
                     }
                  } while ( fileInfoNavigator.MoveToNext() );
               }
            }
         }
      }
   }
}

internal class DwfObjectHeader
{
   private string name;
   private int kind;
   private int flags;

   public string Name
   {
      get { return name; }
      set { name = value; }
   }

   public int Kind
   {
      get { return kind; }
      set { kind = value; }
   }

   public int Flags
   {
      get { return flags; }
      set { flags = value; }
   }

   /// <summary>
   /// The width of the kind depends on the DwfOpcodeReader passed in: two bytes from
   /// Int16BinaryReader, four from Int32BinaryReader.
   /// </summary>
   public void ReadKind( DwfOpcodeReader reader )
   {
      kind = reader.ReadInt();
   }

   /// <summary>
   /// ReadInt consumes the byte after the digits, and ReadUnquotedToken then skips any further
   /// whitespace. So "12 name)" gives kind 12 and name "name", with ')' left unread.
   /// </summary>
   public void ReadHeader( DwfTextReader reader )
   {
      kind = reader.ReadInt();
      name = reader.ReadUnquotedToken();
   }
}

/// <summary>
/// Plain holder for a named node with a transform, attributes keyed by name, and a parent of type
/// DwfVersion.
/// </summary>
internal class DwfObjectNode
{
   private DwfVersion parent;
   private string name;
   private Matrix4D transform;
   private Dictionary<string, object> attributes = new Dictionary<string, object>();

   public Dictionary<string, object> Attributes
   {
      get { return attributes; }
      set { attributes = value; }
   }

   public string Name
   {
      get { return name; }
      set { name = value; }
   }

   public Matrix4D Transform
   {
      get { return transform; }
      set { transform = value; }
   }

   internal DwfVersion Parent
   {
      get { return parent; }
      set { parent = value; }
   }
}

internal class DwfBoundsReader
{
   private int identifier;
   private int headerWord1;
   private int headerWord2;
   private Bounds2D bounds = new Bounds2D();

   /// <summary>
   /// Reads, in order, two 16-bit header words and two integer corner points, each mapped through
   /// the owner's TransformPoint into the bounds. Then come a 32-bit identifier and a 32-bit
   /// length, whose bytes are read and dropped. The bounds field is only set at construction, so
   /// repeated calls on one instance update the same Bounds2D. ReadBytes throws if the length is
   /// negative or more than what is left.
   /// </summary>
   public void ReadBounds( DwfStreamReader reader )
   {
      headerWord1 = reader.ReadUInt16();
      headerWord2 = reader.ReadUInt16();
      bounds.Update( reader.Owner.TransformPoint( reader.ReadIntPoint() ) );
      bounds.Update( reader.Owner.TransformPoint( reader.ReadIntPoint() ) );
      identifier = reader.ReadInt32();
      int dataLength = reader.ReadInt32();
      reader.ReadBytes( dataLength );
   }
}

/// <summary>
/// Opcode reader whose integers and point coordinates are two-byte values decoded with
/// LittleEndianBitConverter. Int32BinaryReader is the four-byte counterpart, so code written
/// against DwfOpcodeReader reads either width unchanged.
/// </summary>
internal class Int16BinaryReader : DwfBinaryReaderBase, DwfOpcodeReader
{
   public Int16BinaryReader( DwfReader owner, Stream stream ) : base( owner, stream )
   {
   }

   public int ReadInt()
   {
      byte[] bytes = new byte[2];
      stream.Read( bytes, 0, 2 );
      return LittleEndianBitConverter.ToInt16( bytes, 0 );
   }

   public uint ReadUInt()
   {
      byte[] bytes = new byte[2];
      stream.Read( bytes, 0, 2 );
      return LittleEndianBitConverter.ToUInt16( bytes, 0 );
   }

   public Point2D ReadPoint()
   {
      return new Point2D( ReadInt(), ReadInt() );
   }
}

internal class Int32BinaryReader : DwfBinaryReaderBase, DwfOpcodeReader
{
   public Int32BinaryReader( DwfReader owner, Stream stream ) : base( owner, stream )
   {
   }

   public int ReadInt()
   {
      byte[] bytes = new byte[4];
      stream.Read( bytes, 0, 4 );
      return LittleEndianBitConverter.ToInt32( bytes, 0 );
   }

   public uint ReadUInt()
   {
      byte[] bytes = new byte[4];
      stream.Read( bytes, 0, 4 );
      return LittleEndianBitConverter.ToUInt32( bytes, 0 );
   }

   public Point2D ReadPoint()
   {
      return new Point2D( ReadInt(), ReadInt() );
   }
}
}

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Holds extended data whose application id is known only by handle. ResolveReferences looks
   /// that handle up and then attaches the data to the owning builder's object.
   /// </summary>
   internal class ExtendedDataBuilder : BuilderBase
   {
      private HandledObjectBuilder builder;
      private ulong handle;
      private DxfExtendedData extendedData;
      private List<BuilderBase> children;

      public ExtendedDataBuilder( HandledObjectBuilder builder )
      {
         this.builder = builder;
      }

      public HandledObjectBuilder Builder
      {
         get { return builder; }
      }

      public ulong Handle
      {
         get { return handle; }
         set { handle = value; }
      }

      public DxfExtendedData ExtendedData
      {
         get { return extendedData; }
         set { extendedData = value; }
      }

      /// <summary>
      /// Created on first access. ResolveReferences reads the field directly, so a builder that
      /// never had children added resolves none.
      /// </summary>
      public List<BuilderBase> Children
      {
         get
         {
            if ( children == null )
            {
               children = new List<BuilderBase>();
            }
            return children;
         }
      }

      /// <summary>
      /// Does nothing unless there is extended data and a nonzero handle. A missing object adds an
      /// unresolved-reference message. An object of another type adds a wrong-type message carrying
      /// its type and the object, and leaves AppId unset. Children are resolved only when the
      /// handle was found, and the data is added to the owner's collection whenever the owner has
      /// an object, even if the lookup failed.
      /// </summary>
      public void ResolveReferences( DxfReaderBase context )
      {
         if ( extendedData != null && handle != 0 )
         {
            DxfHandledObject handledObject = context.FindObjectByHandle( handle );

            if ( handledObject == null )
            {
               DxfMessage message = new DxfMessage( DxfStatus.UnresolvedReference, Severity.Error, StringLookup.GetString( 88901 ), handle );
               context.Messages.Add( message );
            }
            else
            {
               DxfAppId handledAppId = handledObject as DxfAppId;
               if ( handledAppId == null )
               {
                  DxfMessage message = new DxfMessage( DxfStatus.WrongType, Severity.Error, StringLookup.GetString( 88849 ), typeof( DxfAppId ) );
                  message.Parameters.Add( StringLookup.GetString( 88836 ), handledObject.GetType() );
                  message.Parameters.Add( StringLookup.GetString( 88841 ), handledObject );
                  context.Messages.Add( message );
               }
               else
               {
                  extendedData.AppId = handledAppId;
               }

               if ( children != null )
               {
                  foreach ( BuilderBase child in children )
                  {
                     child.ResolveReferences( context );
                  }
               }
            }

            if ( builder != null && builder.HandledObject != null )
            {
               builder.HandledObject.ExtendedDataCollection.Add( extendedData );
            }
         }
      }
   }

   internal class BlockBeginBuilder : EntityBuilder
   {
      private string blockName;

      public BlockBeginBuilder( DxfBlockBegin entity )
          : base( entity )
      {
      }

      public string BlockName
      {
         get { return blockName; }
         set { blockName = value; }
      }

      /// <summary>
      /// After the base resolution, the name recorded while reading is given to the block through
      /// SetDefaultName. This happens only when the block reports its entities and extents as
      /// calculated or has no name yet; a null BlockName leaves the block untouched.
      /// </summary>
      public override void ResolveReferences( DxfReaderBase context )
      {
         base.ResolveReferences( context );

         DxfBlockBegin blockBegin = HandledObject as DxfBlockBegin;
         if ( blockBegin != null )
         {
            DxfBlock block = blockBegin.Block;
            if ( block != null )
            {
               if ( block.AreEntitiesAndExtentsCalculated || String.IsNullOrEmpty( block.Name ) )
               {
                  if ( blockName != null )
                  {
                     block.SetDefaultName( blockName );
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns null when no name was recorded.
      /// </summary>
      public override string ToString()
      {
         return blockName;
      }
   }
}
