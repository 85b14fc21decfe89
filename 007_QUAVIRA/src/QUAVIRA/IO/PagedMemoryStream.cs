using System;
using System.Collections.Generic;
using System.IO;

namespace QUAVIRA.IO
{
	/// <summary>
	/// A seekable, growable stream held in memory as a list of pages of one size, so that large
	/// data never needs one large array. Byte <c>i</c> is at <c>Pages[i / PageSize][i % PageSize]</c>;
	/// the last page may hold more than <see cref="Length"/> bytes.
	/// </summary>
	public class PagedMemoryStream : Stream
	{
		/// <summary>
		/// The page size used when none is given.
		/// </summary>
		public const int DefaultPageSize = 4096;

		private readonly List<byte[]> pages_;
		private readonly int pageSize_;
		private readonly MemoryPageCache cache_;
		private readonly bool ownsPages_;
		private long length_;
		private long position_;
		private bool disposed_;

		/// <summary>
		/// Creates an empty stream with pages of <see cref="DefaultPageSize"/> bytes.
		/// </summary>
		public PagedMemoryStream() : this( 0, DefaultPageSize )
		{
		}

		/// <summary>
		/// Creates an empty stream with room for <paramref name="capacity"/> bytes.
		/// </summary>
		public PagedMemoryStream( long capacity ) : this( capacity, DefaultPageSize )
		{
		}

		/// <summary>
		/// Creates an empty stream with room for <paramref name="capacity"/> bytes, in pages of
		/// <paramref name="pageSize"/> bytes.
		/// </summary>
		public PagedMemoryStream( long capacity, int pageSize ) : this( pageSize, null )
		{
			Reserve( capacity );
		}

		/// <summary>
		/// Creates a stream holding the next <paramref name="length"/> bytes of
		/// <paramref name="source"/> (fewer if it ends before), read from its current position.
		/// The new stream is positioned at its start.
		/// </summary>
		public PagedMemoryStream( Stream source, long length ) : this( source, length, DefaultPageSize, null )
		{
		}

		/// <summary>
		/// Creates a stream holding the next <paramref name="length"/> bytes of
		/// <paramref name="source"/>, in pages of <paramref name="pageSize"/> bytes taken from
		/// <paramref name="cache"/> (when not null).
		/// </summary>
		public PagedMemoryStream( Stream source, long length, int pageSize, MemoryPageCache cache ) : this( pageSize, cache )
		{
			Write( source, length );
			position_ = 0;
		}

		/// <summary>
		/// Creates a second view of the bytes of <paramref name="other"/> with its own position,
		/// starting at 0. The pages are shared, so the view is meant for reading.
		/// </summary>
		public PagedMemoryStream( PagedMemoryStream other )
		{
			pageSize_ = other.pageSize_;
			pages_ = new List<byte[]>( other.pages_ );
			length_ = other.length_;
			ownsPages_ = false;
		}

		private PagedMemoryStream( int pageSize, MemoryPageCache cache )
		{
			if ( cache != null )
				pageSize = cache.PageSize;
			if ( pageSize <= 0 )
				throw new ArgumentOutOfRangeException( nameof( pageSize ) );
			pageSize_ = pageSize;
			cache_ = cache;
			pages_ = new List<byte[]>();
			ownsPages_ = true;
		}

		/// <summary>
		/// The pages, in order; each is <see cref="PageSize"/> bytes long.
		/// </summary>
		public IList<byte[]> Pages
		{
			get { return pages_; }
		}

		/// <summary>
		/// The size in bytes of each page.
		/// </summary>
		public int PageSize
		{
			get { return pageSize_; }
		}

		public override bool CanRead
		{
			get { return !disposed_; }
		}

		public override bool CanSeek
		{
			get { return !disposed_; }
		}

		public override bool CanWrite
		{
			get { return !disposed_; }
		}

		public override long Length
		{
			get { return length_; }
		}

		public override long Position
		{
			get { return position_; }
			set
			{
				if ( value < 0 )
					throw new ArgumentOutOfRangeException( nameof( value ) );
				position_ = value;
			}
		}

		/// <summary>
		/// Returns a copy of this stream with pages of its own, so that writing to either leaves
		/// the other unchanged. The copy is positioned at its start.
		/// </summary>
		public PagedMemoryStream Clone()
		{
			PagedMemoryStream copy = new PagedMemoryStream( pageSize_, cache_ );
			copy.Reserve( length_ );
			for ( int i = 0; i < copy.pages_.Count; i++ )
				Buffer.BlockCopy( pages_[i], 0, copy.pages_[i], 0, pageSize_ );
			copy.length_ = length_;
			return copy;
		}

		public override void Flush()
		{
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			long available = length_ - position_;
			if ( available <= 0 || count <= 0 )
				return 0;
			int total = (int)System.Math.Min( count, available );
			int done = 0;
			while ( done < total )
			{
				int pageIndex = (int)( position_ / pageSize_ );
				int pageOffset = (int)( position_ % pageSize_ );
				int n = System.Math.Min( total - done, pageSize_ - pageOffset );
				Buffer.BlockCopy( pages_[pageIndex], pageOffset, buffer, offset + done, n );
				done += n;
				position_ += n;
			}
			return total;
		}

		public override int ReadByte()
		{
			if ( position_ >= length_ )
				return -1;
			byte b = pages_[(int)( position_ / pageSize_ )][(int)( position_ % pageSize_ )];
			position_++;
			return b;
		}

		public override long Seek( long offset, SeekOrigin origin )
		{
			long basePosition = origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.Current ? position_ : length_;
			Position = basePosition + offset;
			return position_;
		}

		/// <summary>
		/// Sets the length; bytes past the old length read as zero.
		/// </summary>
		public override void SetLength( long value )
		{
			if ( value < 0 )
				throw new ArgumentOutOfRangeException( nameof( value ) );
			if ( value < length_ )
				ClearRange( value, length_ );
			Reserve( value );
			length_ = value;
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			if ( count <= 0 )
				return;
			if ( position_ > length_ )
				ClearRange( length_, position_ );
			Reserve( position_ + count );
			int done = 0;
			while ( done < count )
			{
				int pageIndex = (int)( position_ / pageSize_ );
				int pageOffset = (int)( position_ % pageSize_ );
				int n = System.Math.Min( count - done, pageSize_ - pageOffset );
				Buffer.BlockCopy( buffer, offset + done, pages_[pageIndex], pageOffset, n );
				done += n;
				position_ += n;
			}
			if ( position_ > length_ )
				length_ = position_;
		}

		public override void WriteByte( byte value )
		{
			Write( new byte[] { value }, 0, 1 );
		}

		/// <summary>
		/// Writes the next <paramref name="count"/> bytes of <paramref name="source"/> (fewer if it
		/// ends before) at the current position.
		/// </summary>
		public void Write( Stream source, long count )
		{
			byte[] buffer = new byte[System.Math.Min( pageSize_, System.Math.Max( count, 1 ) )];
			while ( count > 0 )
			{
				int read = source.Read( buffer, 0, (int)System.Math.Min( buffer.Length, count ) );
				if ( read <= 0 )
					break;
				Write( buffer, 0, read );
				count -= read;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && !disposed_ )
			{
				disposed_ = true;
				if ( ownsPages_ && cache_ != null )
				{
					foreach ( byte[] page in pages_ )
						cache_.ReleasePage( page );
					pages_.Clear();
					length_ = 0;
				}
			}
			base.Dispose( disposing );
		}

		private void Reserve( long size )
		{
			while ( (long)pages_.Count * pageSize_ < size )
				pages_.Add( cache_ != null ? cache_.GetPage() : new byte[pageSize_] );
		}

		private void ClearRange( long start, long end )
		{
			while ( start < end && start < (long)pages_.Count * pageSize_ )
			{
				int pageOffset = (int)( start % pageSize_ );
				int n = (int)System.Math.Min( end - start, pageSize_ - pageOffset );
				Array.Clear( pages_[(int)( start / pageSize_ )], pageOffset, n );
				start += n;
			}
		}
	}
}
