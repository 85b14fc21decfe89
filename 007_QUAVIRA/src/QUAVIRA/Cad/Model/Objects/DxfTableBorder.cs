using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A border (grid line) of a table cell style: its type, colour, line weight, line type,
	/// visibility and double line spacing, set through the Set... methods. Which of them the
	/// border overrides is kept apart in <see cref="PropertyOverrideFlags"/>, as the files store
	/// it (the readers read the flags before the values), so setting a value leaves the flags
	/// as they are.
	/// </summary>
	public class DxfTableBorder
	{
		/// <summary>
		/// Gets the border type (single or double line).
		/// </summary>
		public BorderType BorderType
		{
			get => borderType_;
		}

		/// <summary>
		/// Gets the colour.
		/// </summary>
		public Color Color
		{
			get => color_;
		}

		/// <summary>
		/// Gets the spacing of the two lines of a double border.
		/// </summary>
		public double DoubleLineSpacing
		{
			get => doubleLineSpacing_;
		}

		/// <summary>
		/// Gets or sets whether the border holds data of its own (a cell style stores only the
		/// borders that do).
		/// </summary>
		public bool HasData
		{
			get => hasData_;
			set => hasData_ = value;
		}

		/// <summary>
		/// Gets the line type.
		/// </summary>
		public DxfLineType LineType
		{
			get => lineType_;
		}

		/// <summary>
		/// Gets the line weight (in 1/100 mm, or one of the by-layer/by-block values).
		/// </summary>
		public short LineWeight
		{
			get => lineWeight_;
		}

		/// <summary>
		/// Gets whether the border is shown.
		/// </summary>
		public bool Visible
		{
			get => visible_;
		}

		/// <summary>
		/// Gets or sets the properties the border overrides.
		/// </summary>
		public TableBorderPropertyFlags PropertyOverrideFlags
		{
			get => propertyOverrideFlags_;
			set => propertyOverrideFlags_ = value;
		}

		/// <summary>
		/// Whether the colour is overridden.
		/// </summary>
		public bool OverrideColor => ( propertyOverrideFlags_ & TableBorderPropertyFlags.Color ) != 0;

		/// <summary>
		/// Whether the line weight is overridden.
		/// </summary>
		public bool OverrideLineWeight => ( propertyOverrideFlags_ & TableBorderPropertyFlags.LineWeight ) != 0;

		/// <summary>
		/// Whether the visibility is overridden.
		/// </summary>
		public bool OverrideVisibility => ( propertyOverrideFlags_ & TableBorderPropertyFlags.Visibility ) != 0;

		/// <summary>
		/// Sets the border type.
		/// </summary>
		public void SetBorderType( BorderType borderType )
		{
			borderType_ = borderType;
		}

		/// <summary>
		/// Sets the colour.
		/// </summary>
		public void SetColor( Color color )
		{
			color_ = color;
		}

		/// <summary>
		/// Sets the line weight.
		/// </summary>
		public void SetLineWeight( short lineWeight )
		{
			lineWeight_ = lineWeight;
		}

		/// <summary>
		/// Sets the line type.
		/// </summary>
		public void SetLineType( DxfLineType lineType )
		{
			lineType_ = lineType;
		}

		/// <summary>
		/// Sets the visibility.
		/// </summary>
		public void SetVisible( bool visible )
		{
			visible_ = visible;
		}

		/// <summary>
		/// Sets the double line spacing.
		/// </summary>
		public void SetDoubleLineSpacing( double spacing )
		{
			doubleLineSpacing_ = spacing;
		}

		/// <summary>
		/// Copies the values of <paramref name="other"/> into this border; the line type is
		/// looked up in the target model when <paramref name="cloneContext"/> copies between models.
		/// </summary>
		public void CopyFrom( DxfTableBorder other, CloneContext cloneContext )
		{
			borderType_ = other.borderType_;
			color_ = other.color_;
			doubleLineSpacing_ = other.doubleLineSpacing_;
			hasData_ = other.hasData_;
			lineType_ = other.lineType_ == null || cloneContext == null ? other.lineType_ : CloneResolver.ResolveLineType( cloneContext, other.lineType_ );
			lineWeight_ = other.lineWeight_;
			propertyOverrideFlags_ = other.propertyOverrideFlags_;
			visible_ = other.visible_;
		}

		BorderType borderType_ = BorderType.Single;
		Color color_ = Color.ByBlock;
		double doubleLineSpacing_;
		bool hasData_;
		DxfLineType lineType_;
		short lineWeight_ = -2;
		TableBorderPropertyFlags propertyOverrideFlags_;
		bool visible_ = true;
	}
}
