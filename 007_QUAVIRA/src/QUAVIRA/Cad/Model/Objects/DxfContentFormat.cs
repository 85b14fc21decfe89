using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// How the content of a table cell is shown: its value format, rotation, block scale,
	/// alignment, colour, text style and text height. A cell style is one (it adds margins,
	/// background and borders), and so is the format of each cell content.
	/// The values are set through the Set... methods. Which of them the format overrides is kept
	/// apart in <see cref="PropertyOverrideFlags"/>, as the files store it (the readers read the
	/// flags before the values), so setting a value leaves the flags as they are.
	/// </summary>
	public class DxfContentFormat
	{
		/// <summary>
		/// Gets or sets the data flags: bit 1 set when the format holds data of its own (the
		/// files store the rest of the format only then).
		/// </summary>
		public short Flags
		{
			get => flags_;
			set => flags_ = value;
		}

		/// <summary>
		/// Gets or sets whether the format holds data of its own (bit 1 of <see cref="Flags"/>).
		/// </summary>
		public bool HasData
		{
			get => ( flags_ & 1 ) != 0;
			set => flags_ = value ? (short)( flags_ | 1 ) : (short)( flags_ & ~1 );
		}

		/// <summary>
		/// Gets or sets the properties this format overrides.
		/// </summary>
		public TableCellStylePropertyFlags PropertyOverrideFlags
		{
			get => propertyOverrideFlags_;
			set => propertyOverrideFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the property flags (the flags of the properties that are on/off, such as
		/// <see cref="TableCellStylePropertyFlags.AutoScale"/>).
		/// </summary>
		public TableCellStylePropertyFlags PropertyFlags
		{
			get => propertyFlags_;
			set => propertyFlags_ = value;
		}

		/// <summary>
		/// Whether a block in the cell is scaled to fit it (the
		/// <see cref="TableCellStylePropertyFlags.AutoScale"/> bit of <see cref="PropertyFlags"/>).
		/// </summary>
		public bool AutoScale => ( propertyFlags_ & TableCellStylePropertyFlags.AutoScale ) != 0;

		/// <summary>
		/// Gets the block scale.
		/// </summary>
		public double BlockScale => blockScale_;

		/// <summary>
		/// Gets the alignment of the content in the cell.
		/// </summary>
		public CellAlignment CellAlignment => cellAlignment_;

		/// <summary>
		/// Gets the content (text) colour.
		/// </summary>
		public Color ContentColor => contentColor_;

		/// <summary>
		/// Gets the rotation of the content, in radians.
		/// </summary>
		public double Rotation => rotation_;

		/// <summary>
		/// Gets the text height.
		/// </summary>
		public double TextHeight => textHeight_;

		/// <summary>
		/// Gets the text style, or null (the drawing's default).
		/// </summary>
		public DxfTextStyle TextStyle => textStyle_;

		/// <summary>
		/// Gets the value format.
		/// </summary>
		public DxfValueFormat ValueFormat => valueFormat_;

		/// <summary>
		/// Whether this format overrides <paramref name="property"/>.
		/// </summary>
		public bool IsOverridden( TableCellStylePropertyFlags property )
		{
			return ( propertyOverrideFlags_ & property ) != 0;
		}

		/// <summary>
		/// Sets the block scale.
		/// </summary>
		public void SetBlockScale( double blockScale )
		{
			blockScale_ = blockScale;
		}

		/// <summary>
		/// Sets the alignment.
		/// </summary>
		public void SetAlignment( CellAlignment alignment )
		{
			cellAlignment_ = alignment;
		}

		/// <summary>
		/// Sets the content colour.
		/// </summary>
		public void SetColor( Color color )
		{
			contentColor_ = color;
		}

		/// <summary>
		/// Sets the rotation, in radians.
		/// </summary>
		public void SetRotation( double rotation )
		{
			rotation_ = rotation;
		}

		/// <summary>
		/// Sets the text height.
		/// </summary>
		public void SetTextHeight( double textHeight )
		{
			textHeight_ = textHeight;
		}

		/// <summary>
		/// Sets the text style.
		/// </summary>
		public void SetTextStyle( DxfTextStyle textStyle )
		{
			textStyle_ = textStyle;
		}

		/// <summary>
		/// Sets the value format (null stands for the general format).
		/// </summary>
		public void SetValueFormat( DxfValueFormat valueFormat )
		{
			valueFormat_ = valueFormat ?? DxfValueFormat.Create( ValueDataType.General, ValueUnitType.None );
		}

		/// <summary>
		/// Copies the values of <paramref name="other"/> into this format; the text style is
		/// looked up in the target model when <paramref name="cloneContext"/> copies between models.
		/// </summary>
		public virtual void CopyFrom( DxfContentFormat other, CloneContext cloneContext )
		{
			flags_ = other.flags_;
			propertyOverrideFlags_ = other.propertyOverrideFlags_;
			propertyFlags_ = other.propertyFlags_;
			blockScale_ = other.blockScale_;
			cellAlignment_ = other.cellAlignment_;
			contentColor_ = other.contentColor_;
			rotation_ = other.rotation_;
			textHeight_ = other.textHeight_;
			textStyle_ = other.textStyle_ == null || cloneContext == null ? other.textStyle_ : CloneResolver.ResolveTextStyle( cloneContext, other.textStyle_ );
			valueFormat_ = other.valueFormat_.Clone();
		}

		short flags_;
		TableCellStylePropertyFlags propertyOverrideFlags_;
		TableCellStylePropertyFlags propertyFlags_;
		double blockScale_ = 1.0;
		CellAlignment cellAlignment_ = CellAlignment.TopLeft;
		Color contentColor_ = Color.ByBlock;
		double rotation_;
		double textHeight_ = 0.18;
		DxfTextStyle textStyle_;
		DxfValueFormat valueFormat_ = DxfValueFormat.Create( ValueDataType.General, ValueUnitType.None );
	}
}
