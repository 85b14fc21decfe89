using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Hatch pattern: a named list of pattern lines.
	/// </summary>
	public partial class DxfPattern
	{
		/// <summary>
		/// A hatch pattern line family.
		/// </summary>
		public partial class Line
		{
			/// <summary>
			/// Gets or sets the angle.
			/// </summary>
			public double Angle
			{
				get => angle_;
				set => angle_ = value;
			}

			/// <summary>
			/// Gets or sets the base point.
			/// </summary>
			public Point2D BasePoint
			{
				get => basePoint_;
				set => basePoint_ = value;
			}

			/// <summary>
			/// Gets the dash lengths.
			/// </summary>
			public List<double> DashLengths
			{
				get => dashLengths_;
			}

			/// <summary>
			/// Gets or sets the offset.
			/// </summary>
			public Vector2D Offset
			{
				get => offset_;
				set => offset_ = value;
			}

			double angle_;
			Point2D basePoint_;
			readonly List<double> dashLengths_ = new List<double>();
			Vector2D offset_;
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
		}

		/// <summary>
		/// Gets the lines.
		/// </summary>
		public List<DxfPattern.Line> Lines
		{
			get => lines_;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

		string description_;
		readonly List<DxfPattern.Line> lines_ = new List<DxfPattern.Line>();
		string name_;
	}
}
