using System.Collections.Generic;

namespace QUAVIRA.IO
{
	/// <summary>
	/// Hands out memory pages of one size and takes them back, so that the paged streams made
	/// while reading a file reuse their pages instead of allocating new ones.
	/// </summary>
	public class MemoryPageCache
	{
		/// <summary>
		/// The page size used when none is given: 4 KiB.
		/// </summary>
		public const int DefaultPageSize = 4096;

		private readonly int pageSize_;
		private readonly Stack<byte[]> freePages_ = new Stack<byte[]>();

		/// <summary>
		/// Creates a cache of pages of <see cref="DefaultPageSize"/> bytes.
		/// </summary>
		public MemoryPageCache() : this( DefaultPageSize )
		{
		}

		/// <summary>
		/// Creates a cache of pages of <paramref name="pageSize"/> bytes.
		/// </summary>
		public MemoryPageCache( int pageSize )
		{
			pageSize_ = pageSize;
		}

		/// <summary>
		/// The size in bytes of every page of this cache.
		/// </summary>
		public int PageSize
		{
			get { return pageSize_; }
		}

		/// <summary>
		/// Returns a free page, or a new one when none is free. A reused page is cleared.
		/// </summary>
		public byte[] GetPage()
		{
			lock ( freePages_ )
			{
				if ( freePages_.Count > 0 )
				{
					byte[] page = freePages_.Pop();
					System.Array.Clear( page, 0, page.Length );
					return page;
				}
			}
			return new byte[pageSize_];
		}

		/// <summary>
		/// Gives a page back for reuse. Pages of another size are dropped.
		/// </summary>
		public void ReleasePage( byte[] page )
		{
			if ( page == null || page.Length != pageSize_ )
				return;
			lock ( freePages_ )
			{
				freePages_.Push( page );
			}
		}
	}
}
