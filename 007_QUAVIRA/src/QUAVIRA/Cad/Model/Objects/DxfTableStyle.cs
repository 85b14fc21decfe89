using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A table style: the flow direction, margins and cell styles of the tables that use it.
	/// Older files hold three cell styles, for data, title and header cells; newer ones a list of
	/// named cell styles besides the style of the table itself.
	/// </summary>
	public class DxfTableStyle : DxfObject, INamedObject
	{
		private string name_;
		private string description_ = string.Empty;
		private TableFlowDirection flowDirection_ = TableFlowDirection.Down;
		private ushort flags_;
		private double horizontalCellMargin_ = 0.06;
		private double verticalCellMargin_ = 0.06;
		private bool suppressTitle_;
		private bool suppressHeaderRow_;
		private byte formatVersion_;
		private int initialRowHeight_;
		private int initialColumnWidth_;
		private DxfTableCellStyle dataCellStyle_;
		private DxfTableCellStyle titleCellStyle_;
		private DxfTableCellStyle headerCellStyle_;
		private DxfTableCellStyle tableCellStyle_ = new DxfTableCellStyle();
		private readonly CellStyleCollection cellStyles_ = new CellStyleCollection();

		/// <summary>
		/// Initializes a table style without a name or cell styles.
		/// </summary>
		public DxfTableStyle()
		{
		}

		/// <summary>
		/// Initializes a table style with the name; with <paramref name="createCellStyles"/> it
		/// gets empty data, title and header cell styles, as older files hold them.
		/// </summary>
		public DxfTableStyle( string name, bool createCellStyles )
		{
			name_ = name;
			if ( createCellStyles )
			{
				dataCellStyle_ = new DxfTableCellStyle();
				titleCellStyle_ = new DxfTableCellStyle();
				headerCellStyle_ = new DxfTableCellStyle();
			}
		}

		/// <summary>Gets or sets the name, the style's key in the table style dictionary.</summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>Gets or sets the description (DXF group code 3).</summary>
		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}

		/// <summary>Gets or sets whether rows run down or up (DXF group code 70).</summary>
		public TableFlowDirection FlowDirection
		{
			get { return flowDirection_; }
			set { flowDirection_ = value; }
		}

		/// <summary>Gets or sets the flags (DXF group code 71).</summary>
		public ushort Flags
		{
			get { return flags_; }
			set { flags_ = value; }
		}

		/// <summary>Gets or sets the horizontal cell margin (DXF group code 40).</summary>
		public double HorizontalCellMargin
		{
			get { return horizontalCellMargin_; }
			set { horizontalCellMargin_ = value; }
		}

		/// <summary>Gets or sets the vertical cell margin (DXF group code 41).</summary>
		public double VerticalCellMargin
		{
			get { return verticalCellMargin_; }
			set { verticalCellMargin_ = value; }
		}

		/// <summary>Gets or sets whether the title row is left out (DXF group code 280).</summary>
		public bool SuppressTitle
		{
			get { return suppressTitle_; }
			set { suppressTitle_ = value; }
		}

		/// <summary>Gets or sets whether the header row is left out (DXF group code 281).</summary>
		public bool SuppressHeaderRow
		{
			get { return suppressHeaderRow_; }
			set { suppressHeaderRow_ = value; }
		}

		/// <summary>Gets or sets the format version of the style in newer DWG files.</summary>
		public byte FormatVersion
		{
			get { return formatVersion_; }
			set { formatVersion_ = value; }
		}

		/// <summary>Gets or sets the height of a new row, as newer DWG files hold it.</summary>
		public int InitialRowHeight
		{
			get { return initialRowHeight_; }
			set { initialRowHeight_ = value; }
		}

		/// <summary>Gets or sets the width of a new column, as newer DWG files hold it.</summary>
		public int InitialColumnWidth
		{
			get { return initialColumnWidth_; }
			set { initialColumnWidth_ = value; }
		}

		/// <summary>Gets or sets the cell style of the data cells.</summary>
		public DxfTableCellStyle DataCellStyle
		{
			get { return dataCellStyle_; }
			set { dataCellStyle_ = value; }
		}

		/// <summary>Gets or sets the cell style of the title cells.</summary>
		public DxfTableCellStyle TitleCellStyle
		{
			get { return titleCellStyle_; }
			set { titleCellStyle_ = value; }
		}

		/// <summary>Gets or sets the cell style of the header cells.</summary>
		public DxfTableCellStyle HeaderCellStyle
		{
			get { return headerCellStyle_; }
			set { headerCellStyle_ = value; }
		}

		/// <summary>Gets or sets the cell style of the table itself.</summary>
		public DxfTableCellStyle TableCellStyle
		{
			get { return tableCellStyle_; }
			set { tableCellStyle_ = value; }
		}

		/// <summary>Gets the named cell styles.</summary>
		public CellStyleCollection CellStyles
		{
			get { return cellStyles_; }
		}

		/// <summary>
		/// Returns the cell style map kept in the extension dictionary, or null.
		/// </summary>
		public DxfCellStyleMap GetCellStyleMap()
		{
			if ( ExtensionDictionary == null )
				return null;
			foreach ( DxfDictionaryEntry entry in ExtensionDictionary.Entries )
			{
				DxfCellStyleMap map = entry.Value as DxfCellStyleMap;
				if ( map != null )
					return map;
			}
			return null;
		}

		/// <summary>Returns "TABLESTYLE".</summary>
		public override string ObjectType
		{
			get { return "TABLESTYLE"; }
		}

		/// <summary>Returns "AcDbTableStyle".</summary>
		public override string AcClass
		{
			get { return "AcDbTableStyle"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this style in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfTableStyle clone = (DxfTableStyle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTableStyle();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the settings and the cell styles of <paramref name="from"/>; the cell styles are
		/// shared.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfTableStyle source = (DxfTableStyle)from;
			name_ = source.name_;
			description_ = source.description_;
			flowDirection_ = source.flowDirection_;
			flags_ = source.flags_;
			horizontalCellMargin_ = source.horizontalCellMargin_;
			verticalCellMargin_ = source.verticalCellMargin_;
			suppressTitle_ = source.suppressTitle_;
			suppressHeaderRow_ = source.suppressHeaderRow_;
			formatVersion_ = source.formatVersion_;
			initialRowHeight_ = source.initialRowHeight_;
			initialColumnWidth_ = source.initialColumnWidth_;
			dataCellStyle_ = source.dataCellStyle_;
			titleCellStyle_ = source.titleCellStyle_;
			headerCellStyle_ = source.headerCellStyle_;
			tableCellStyle_ = source.tableCellStyle_;
			cellStyles_.Clear();
			cellStyles_.AddRange( source.cellStyles_ );
		}

		/// <summary>
		/// The named cell styles of a table style; names are compared ignoring case.
		/// </summary>
		public class CellStyleCollection : List<DxfTableCellStyle>
		{
			/// <summary>
			/// Gets the last cell style with the name.
			/// </summary>
			public bool TryGetValue( string name, out DxfTableCellStyle cellStyle )
			{
				cellStyle = FindLast( style => string.Equals( style.Name, name, StringComparison.OrdinalIgnoreCase ) );
				return cellStyle != null;
			}

			/// <summary>
			/// Returns the cell style with the id, or null.
			/// </summary>
			public DxfTableCellStyle GetById( int id )
			{
				return Find( style => style.Id == id );
			}
		}
	}
}
