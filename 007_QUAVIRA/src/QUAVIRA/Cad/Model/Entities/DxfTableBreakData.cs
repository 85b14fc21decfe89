using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// How a table breaks into parts.
	/// </summary>
	[System.Flags]
	public enum TableBreakOptionFlags
	{
		/// <summary>The table does not break.</summary>
		None = 0,
		/// <summary>Breaks are on.</summary>
		EnableBreaks = 1,
		/// <summary>Each part repeats the top labels.</summary>
		RepeatTopLabels = 2,
		/// <summary>Each part repeats the bottom labels.</summary>
		RepeatBottomLabels = 4,
		/// <summary>The parts lie where they were put.</summary>
		AllowManualPositions = 8,
		/// <summary>Each part has a height of its own.</summary>
		AllowManualHeights = 16
	}

	/// <summary>
	/// Where the parts of a broken table go.
	/// </summary>
	public enum TableBreakFlowDirection
	{
		/// <summary>To the right.</summary>
		Right = 1,
		/// <summary>Down.</summary>
		Vertical = 2,
		/// <summary>To the left.</summary>
		Left = 4
	}

	/// <summary>
	/// How a table breaks into parts: the options, the direction and spacing of the parts, their
	/// heights and the rows each holds.
	/// </summary>
	public class DxfTableBreakData
	{
		/// <summary>
		/// Gets or sets the flags (0: the table has no break data but its row ranges).
		/// </summary>
		public int Flags { get; set; }

		/// <summary>
		/// Gets or sets the break options.
		/// </summary>
		public TableBreakOptionFlags OptionFlags { get; set; }

		/// <summary>
		/// Gets or sets where the parts go.
		/// </summary>
		public TableBreakFlowDirection FlowDirection { get; set; } = TableBreakFlowDirection.Right;

		/// <summary>
		/// Gets or sets the spacing between the parts.
		/// </summary>
		public double BreakSpacing { get; set; }

		/// <summary>
		/// Gets or sets the number of parts in the flow direction.
		/// </summary>
		public int FlowItemCount { get; set; }

		/// <summary>
		/// Gets or sets the number of rows per part.
		/// </summary>
		public int RowItemCountPerBreakBlock { get; set; }

		/// <summary>
		/// Gets the heights of the parts.
		/// </summary>
		public List<DxfTableBreakHeight> BreakHeights { get; } = new List<DxfTableBreakHeight>();

		/// <summary>
		/// Gets the rows of the parts.
		/// </summary>
		public List<DxfTableBreakRowRange> RowRanges { get; } = new List<DxfTableBreakRowRange>();

		/// <summary>
		/// Copies <paramref name="other"/> into this break data.
		/// </summary>
		public void CopyFrom( DxfTableBreakData other )
		{
			Flags = other.Flags;
			OptionFlags = other.OptionFlags;
			FlowDirection = other.FlowDirection;
			BreakSpacing = other.BreakSpacing;
			FlowItemCount = other.FlowItemCount;
			RowItemCountPerBreakBlock = other.RowItemCountPerBreakBlock;
			BreakHeights.Clear();
			foreach ( DxfTableBreakHeight height in other.BreakHeights )
				BreakHeights.Add( new DxfTableBreakHeight { Position = height.Position, Height = height.Height, Flags = height.Flags } );
			RowRanges.Clear();
			foreach ( DxfTableBreakRowRange range in other.RowRanges )
				RowRanges.Add( new DxfTableBreakRowRange { Position = range.Position, StartRowIndex = range.StartRowIndex, EndRowIndex = range.EndRowIndex } );
		}
	}

	/// <summary>
	/// The height of a part of a broken table.
	/// </summary>
	public class DxfTableBreakHeight
	{
		/// <summary>
		/// Gets or sets the part's position.
		/// </summary>
		public Point3D Position { get; set; }

		/// <summary>
		/// Gets or sets the part's height.
		/// </summary>
		public double Height { get; set; }

		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		public int Flags { get; set; }
	}

	/// <summary>
	/// The rows of a part of a broken table.
	/// </summary>
	public class DxfTableBreakRowRange
	{
		/// <summary>
		/// Gets or sets the part's position.
		/// </summary>
		public Point3D Position { get; set; }

		/// <summary>
		/// Gets or sets the first row of the part.
		/// </summary>
		public int StartRowIndex { get; set; }

		/// <summary>
		/// Gets or sets the last row of the part.
		/// </summary>
		public int EndRowIndex { get; set; }
	}
}
