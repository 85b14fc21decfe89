using QUAVIRA;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// ObjectARX <c>AdDxfItemLocator</c>.
	/// </summary>
	public class DxfItemLocator : IGraphCloneable
	{
		private int _itemIndex;
		private int _rowIndex;
		private int _levelIndex;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public DxfItemLocator()
		{
		}

		/// <summary>
		/// Construct given indices.
		/// </summary>
		/// <param name="itemIndex"></param>
		/// <param name="rowIndex"></param>
		/// <param name="levelIndex"></param>
		public DxfItemLocator(int itemIndex, int rowIndex, int levelIndex)
		{
			_itemIndex = itemIndex;
			_rowIndex = rowIndex;
			_levelIndex = levelIndex;
		}

		/// <summary>
		/// Item index.
		/// </summary>
		public int ItemIndex
		{
			get { return _itemIndex; }
			set { _itemIndex = value; }
		}

		/// <summary>
		/// Row index.
		/// </summary>
		public int RowIndex
		{
			get { return _rowIndex; }
			set { _rowIndex = value; }
		}

		/// <summary>
		/// Level index.
		/// </summary>
		public int LevelIndex
		{
			get { return _levelIndex; }
			set { _levelIndex = value; }
		}

		#region IGraphCloneable Members

		/// <summary>
		/// Clones the DxfItemLocator.
		/// </summary>
		/// <param name="cloneContext">Clone context.</param>
		/// <returns> A new DxfItemLocator clone.</returns>
		public virtual IGraphCloneable Clone(CloneContext cloneContext)
		{
			// A context that already holds a clone of this locator returns it, so a locator
			// reached twice in one graph is cloned once.
			DxfItemLocator clone = (DxfItemLocator)cloneContext.GetExistingClone(this);
			if (clone == null)
			{
				clone = new DxfItemLocator();
				// The clone is registered before copying so that any cyclic reference met during
				// CopyFrom finds this clone rather than starting another.
				cloneContext.RegisterClone(this, clone);
				clone.CopyFrom(this, cloneContext);
			}
			return clone;
		}

		/// <summary>
		/// Copy all properties from the original to the clone.
		/// </summary>
		/// <param name="cloneContext">Clone context.</param>
		/// <param name="from">Item to copy values from.</param>
		public virtual void CopyFrom(DxfItemLocator from, CloneContext cloneContext)
		{
			_itemIndex = from._itemIndex;
			_rowIndex = from._rowIndex;
			_levelIndex = from._levelIndex;
		}
		#endregion

		internal void ReadFromDwg(DwgBitReader reader)
		{
			// The three values are read in the same item, row, level order WriteToDwg writes them;
			// changing either order alone misreads the stream.
			_itemIndex = reader.ReadBitLong();
			_rowIndex = reader.ReadBitLong();
			_levelIndex = reader.ReadBitLong();
		}

		internal void WriteToDwg(DwgBitWriter writer)
		{
			writer.WriteBitLong(_itemIndex);
			writer.WriteBitLong(_rowIndex);
			writer.WriteBitLong(_levelIndex);
		}

		internal void ReadFromDxf(DxfReader reader)
		{
			// All three values share group code 90, so only their position tells them apart: the
			// first is the item, the second the row, the third the level.
			_itemIndex = reader.ReadInt(90);
			_rowIndex = reader.ReadInt(90);
			_levelIndex = reader.ReadInt(90);
		}

		internal void WriteToDxf(DxfWriter writer)
		{
			writer.WriteValue(90, _itemIndex);
			writer.WriteValue(90, _rowIndex);
			writer.WriteValue(90, _levelIndex);
		}
	}
}
