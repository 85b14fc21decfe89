namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A rectangular range of table cells.
	/// </summary>
	public partial class DxfTableCellRange
	{
		/// <summary>
		/// Gets or sets the bottom row index.
		/// </summary>
		public int BottomRowIndex
		{
			get => bottomRowIndex_;
			set => bottomRowIndex_ = value;
		}

		/// <summary>
		/// Gets or sets the left column index.
		/// </summary>
		public int LeftColumnIndex
		{
			get => leftColumnIndex_;
			set => leftColumnIndex_ = value;
		}

		/// <summary>
		/// Gets or sets the right column index.
		/// </summary>
		public int RightColumnIndex
		{
			get => rightColumnIndex_;
			set => rightColumnIndex_ = value;
		}

		/// <summary>
		/// Gets or sets the top row index.
		/// </summary>
		public int TopRowIndex
		{
			get => topRowIndex_;
			set => topRowIndex_ = value;
		}

		int bottomRowIndex_;
		int leftColumnIndex_;
		int rightColumnIndex_;
		int topRowIndex_;
	}
}
