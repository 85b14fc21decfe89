using System.IO;

namespace QUAVIRA.IO
{
	/// <summary>
	/// Copies bytes from one stream to another.
	/// </summary>
	public static class StreamUtil
	{
		private const int BufferSize = 81920;

		/// <summary>
		/// Copies the whole of <paramref name="source"/>, from its start, to the current position of
		/// <paramref name="target"/>.
		/// </summary>
		public static void Forward( Stream source, Stream target )
		{
			if ( source.CanSeek )
				source.Position = 0;
			source.CopyTo( target, BufferSize );
		}

		/// <summary>
		/// Copies <paramref name="count"/> bytes of <paramref name="source"/>, starting at
		/// <paramref name="offset"/>, to the current position of <paramref name="target"/>.
		/// </summary>
		/// <exception cref="EndOfStreamException">The source ends before <paramref name="count"/> bytes.</exception>
		public static void Forward( Stream source, long offset, Stream target, long count )
		{
			source.Position = offset;
			byte[] buffer = new byte[(int)System.Math.Min( BufferSize, System.Math.Max( count, 1 ) )];
			while ( count > 0 )
			{
				int read = source.Read( buffer, 0, (int)System.Math.Min( buffer.Length, count ) );
				if ( read <= 0 )
					throw new EndOfStreamException();
				target.Write( buffer, 0, read );
				count -= read;
			}
		}
	}
}
