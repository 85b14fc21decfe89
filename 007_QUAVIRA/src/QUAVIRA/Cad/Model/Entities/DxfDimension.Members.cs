using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfDimension
	{
		/// <summary>
		/// Constructor taking the model, whose current dimension style the dimension takes.
		/// </summary>
		protected DxfDimension( DxfModel model )
			: this( model.CurrentDimensionStyle )
		{
		}

		/// <summary>
		/// Sets the text's rotation (radians); a rotation other than zero is written.
		/// </summary>
		internal void SetTextRotation( double rotation )
		{
			textRotation_ = rotation;
			hasTextRotation_ = rotation != 0;
		}

		public partial class Aligned
		{
			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Aligned( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Linear
		{
			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Linear( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Angular3Point
		{
			/// <summary>Constructor.</summary>
			public Angular3Point()
			{
			}

			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Angular3Point( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Angular4Point
		{
			/// <summary>Constructor.</summary>
			public Angular4Point()
			{
			}

			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Angular4Point( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Arc
		{
			/// <summary>Constructor.</summary>
			public Arc()
			{
			}

			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Arc( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Diametric
		{
			/// <summary>Constructor.</summary>
			public Diametric()
			{
			}

			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Diametric( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Ordinate
		{
			/// <summary>Constructor.</summary>
			public Ordinate()
			{
			}

			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Ordinate( DxfModel model )
				: base( model )
			{
			}
		}

		public partial class Radial
		{
			/// <summary>Constructor.</summary>
			public Radial()
			{
			}

			/// <summary>
			/// Constructor taking the model, whose current dimension style the dimension takes.
			/// </summary>
			public Radial( DxfModel model )
				: base( model )
			{
			}
		}
	}
}
