/*
 * Provides an encoder fallback that replaces characters the target encoding cannot hold with a
 * backslash escape of their code, which the encoder then reads one char at a time. A single char
 * becomes a U+ escape and a surrogate pair an M+ escape, each formatted with a format string from
 * StringLookup.
 */
using System.Text ;

namespace QUAVIRA.Cad.Model.Text
{
	internal class UnicodeEscapeFallback : EncoderFallback
	{
		public UnicodeEscapeFallback()
			: this(StringLookup.GetString(14559))
		{
		}

		public UnicodeEscapeFallback(string format)
		{
			replacement = format ;
		}

		public override int MaxCharCount
		{
			// Tells the encoder that one fallback returns at most 7 chars.
			get { return 7 ; }
		}

		public override System.Text.EncoderFallbackBuffer CreateFallbackBuffer()
		{
			return new UnicodeEscapeFallbackBuffer(this) ;
		}

		public string replacement ;
	}

	internal class UnicodeEscapeFallbackBuffer : EncoderFallbackBuffer
	{
		private UnicodeEscapeFallback _fallback ;
		private int _index ;
		private StringBuilder _hexChars = new StringBuilder() ;

		public UnicodeEscapeFallbackBuffer(UnicodeEscapeFallback fallback)
		{
			_fallback = fallback ;
		}

		public override bool Fallback(char charUnknown, int index)
		{
			// The escape is appended after any chars still in the buffer, and reading restarts at
			// index 0.
			_hexChars.Append('\\') ;
			_hexChars.Append('U') ;
			_hexChars.Append('+') ;
			_hexChars.Append(((int)charUnknown).ToString(StringLookup.GetString(14733))) ;

			_index = 0 ;

			return true ;
		}

		public override bool Fallback(char charUnknownHigh, char charUnknownLow, int index)
		{
			// Combines the pair as the high unit shifted left 16 bits plus the low unit, so D83D
			// and DE00 give 0xD83DDE00.
			uint iTemp = (uint)charUnknownHigh << 16 ;
			var uiUnknown = (uint)(charUnknownLow + iTemp) ;
			_hexChars.Append('\\') ;
			_hexChars.Append('M') ;
			_hexChars.Append('+') ;
			_hexChars.Append(uiUnknown.ToString(StringLookup.GetString(14702))) ;

			_index = 0 ;

			return true ;
		}

		public override char GetNextChar()
		{
			// Once every char has been read, the buffer clears itself and returns '\0' to tell the
			// encoder the fallback is done.
			if (_index >= _hexChars.Length)
			{
				_index = 0 ;
				_hexChars.Clear() ;
				return '\0' ;
			}
			else
				return _hexChars[_index++] ;
		}

		public override bool MovePrevious()
		{
			// Steps back one char for the encoder; returns false at the start of the buffer.
			if (_index > 0)
			{
				_index-- ;
				return true ;
			}
			else
				return false ;
		}

		public override int Remaining
		{
			get { return (_hexChars.Length - _index) ; }
		}

		public override void Reset()
		{
			_hexChars.Clear() ;
			_index = 0 ;
		}
	}
}
