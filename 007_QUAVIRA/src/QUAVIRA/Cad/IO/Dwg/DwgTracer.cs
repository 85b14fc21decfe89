using System.Collections.Generic;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Records what a DWG writer writes: each value with its kind, nested in the value that was
	/// open when it began, and the bit position where the traced data ended.
	/// </summary>
	internal class DwgTracer
	{
		/// <summary>
		/// One traced value and the values written inside it.
		/// </summary>
		internal class Entry
		{
			public DwgTraceKind Kind;
			public object Value;
			public List<Entry> Children = new List<Entry>();
		}

		private readonly List<Entry> entries_ = new List<Entry>();
		private readonly Stack<Entry> open_ = new Stack<Entry>();
		private int endPosition_;

		public List<Entry> Entries => entries_;

		public int EndPosition => endPosition_;

		/// <summary>
		/// Opens a value; the values begun before the matching <see cref="EndEntry"/> are its
		/// children.
		/// </summary>
		public void BeginEntry( DwgTraceKind kind, object value )
		{
			Entry entry = new Entry { Kind = kind, Value = value };
			( open_.Count > 0 ? open_.Peek().Children : entries_ ).Add( entry );
			open_.Push( entry );
		}

		public void EndEntry()
		{
			if ( open_.Count > 0 )
			{
				open_.Pop();
			}
		}

		/// <summary>
		/// Records a value that holds no others.
		/// </summary>
		public void WriteEntry( DwgTraceKind kind, object value )
		{
			BeginEntry( kind, value );
			EndEntry();
		}

		public void SetEndPosition( int bitPosition )
		{
			endPosition_ = bitPosition;
		}
	}
}
