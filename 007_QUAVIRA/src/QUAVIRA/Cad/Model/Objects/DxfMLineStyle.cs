using System.Collections.Generic;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A multiline style: the parallel lines (elements) of the multilines that use it, their
	/// fill and their caps. Multiline styles stand in the multiline style dictionary of the
	/// drawing under their names.
	/// </summary>
	public class DxfMLineStyle : DxfObject, INamedObject
	{
		private string name_;
		private string description_ = string.Empty;
		private bool displayMiters_;
		private bool isFillOn_;
		private bool startHasSquareEndCap_;
		private bool startHasRoundCap_;
		private bool startHasInnerArcsCap_;
		private bool endHasSquareCap_;
		private bool endHasRoundCap_;
		private bool endHasInnerArcs_;
		private Color fillColor_ = Color.ByLayer;
		private double startAngle_ = System.Math.PI / 2;
		private double endAngle_ = System.Math.PI / 2;
		private readonly List<Element> elements_ = new List<Element>();

		/// <summary>
		/// Initializes a style without a name or elements.
		/// </summary>
		public DxfMLineStyle()
		{
		}

		/// <summary>
		/// Initializes a style with the name.
		/// </summary>
		public DxfMLineStyle( string name )
		{
			name_ = name;
		}

		/// <summary>Gets or sets the name (DXF group code 2).</summary>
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

		/// <summary>Gets or sets whether the miters at the vertices are displayed.</summary>
		public bool DisplayMiters
		{
			get { return displayMiters_; }
			set { displayMiters_ = value; }
		}

		/// <summary>Gets or sets whether the multiline is filled with <see cref="FillColor"/>.</summary>
		public bool IsFillOn
		{
			get { return isFillOn_; }
			set { isFillOn_ = value; }
		}

		/// <summary>Gets or sets whether the start has a square (line) cap.</summary>
		public bool StartHasSquareEndCap
		{
			get { return startHasSquareEndCap_; }
			set { startHasSquareEndCap_ = value; }
		}

		/// <summary>Gets or sets whether the start has a round (outer arcs) cap.</summary>
		public bool StartHasRoundCap
		{
			get { return startHasRoundCap_; }
			set { startHasRoundCap_ = value; }
		}

		/// <summary>Gets or sets whether the start has inner arcs.</summary>
		public bool StartHasInnerArcsCap
		{
			get { return startHasInnerArcsCap_; }
			set { startHasInnerArcsCap_ = value; }
		}

		/// <summary>Gets or sets whether the end has a square (line) cap.</summary>
		public bool EndHasSquareCap
		{
			get { return endHasSquareCap_; }
			set { endHasSquareCap_ = value; }
		}

		/// <summary>Gets or sets whether the end has a round (outer arcs) cap.</summary>
		public bool EndHasRoundCap
		{
			get { return endHasRoundCap_; }
			set { endHasRoundCap_ = value; }
		}

		/// <summary>Gets or sets whether the end has inner arcs.</summary>
		public bool EndHasInnerArcs
		{
			get { return endHasInnerArcs_; }
			set { endHasInnerArcs_ = value; }
		}

		/// <summary>
		/// Gets or sets the flags of the style (DXF group code 70), the fill, miter and cap
		/// settings above as bits.
		/// </summary>
		public MLineStyleFlags Flags
		{
			get
			{
				MLineStyleFlags flags = MLineStyleFlags.None;
				if ( isFillOn_ ) flags |= MLineStyleFlags.FillOn;
				if ( displayMiters_ ) flags |= MLineStyleFlags.DisplayMiters;
				if ( startHasSquareEndCap_ ) flags |= MLineStyleFlags.StartSquareEndCap;
				if ( startHasInnerArcsCap_ ) flags |= MLineStyleFlags.StartInnerArcsCap;
				if ( startHasRoundCap_ ) flags |= MLineStyleFlags.StartRoundCap;
				if ( endHasSquareCap_ ) flags |= MLineStyleFlags.EndSquareCap;
				if ( endHasInnerArcs_ ) flags |= MLineStyleFlags.EndInnerArcs;
				if ( endHasRoundCap_ ) flags |= MLineStyleFlags.EndRoundCap;
				return flags;
			}
			set
			{
				isFillOn_ = ( value & MLineStyleFlags.FillOn ) != 0;
				displayMiters_ = ( value & MLineStyleFlags.DisplayMiters ) != 0;
				startHasSquareEndCap_ = ( value & MLineStyleFlags.StartSquareEndCap ) != 0;
				startHasInnerArcsCap_ = ( value & MLineStyleFlags.StartInnerArcsCap ) != 0;
				startHasRoundCap_ = ( value & MLineStyleFlags.StartRoundCap ) != 0;
				endHasSquareCap_ = ( value & MLineStyleFlags.EndSquareCap ) != 0;
				endHasInnerArcs_ = ( value & MLineStyleFlags.EndInnerArcs ) != 0;
				endHasRoundCap_ = ( value & MLineStyleFlags.EndRoundCap ) != 0;
			}
		}

		/// <summary>Gets or sets the fill colour (DXF group code 62).</summary>
		public Color FillColor
		{
			get { return fillColor_; }
			set { fillColor_ = value; }
		}

		/// <summary>Gets or sets the angle of the start cap in radians.</summary>
		public double StartAngle
		{
			get { return startAngle_; }
			set { startAngle_ = value; }
		}

		/// <summary>Gets or sets the angle of the end cap in radians.</summary>
		public double EndAngle
		{
			get { return endAngle_; }
			set { endAngle_ = value; }
		}

		/// <summary>Gets the parallel lines, in their order.</summary>
		public List<Element> Elements
		{
			get { return elements_; }
		}

		/// <summary>Returns "MLINESTYLE".</summary>
		public override string ObjectType
		{
			get { return "MLINESTYLE"; }
		}

		/// <summary>Returns "AcDbMlineStyle".</summary>
		public override string AcClass
		{
			get { return "AcDbMlineStyle"; }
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
			DxfMLineStyle clone = (DxfMLineStyle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMLineStyle();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the settings and the elements of <paramref name="from"/>; the line types of the
		/// elements are resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfMLineStyle source = (DxfMLineStyle)from;
			name_ = source.name_;
			description_ = source.description_;
			Flags = source.Flags;
			fillColor_ = source.fillColor_;
			startAngle_ = source.startAngle_;
			endAngle_ = source.endAngle_;
			elements_.Clear();
			foreach ( Element element in source.elements_ )
				elements_.Add( new Element( element.Offset, element.Color, CloneResolver.ResolveLineType( cloneContext, element.LineType ) ) );
		}

		/// <summary>
		/// One of the parallel lines of a multiline style.
		/// </summary>
		public class Element
		{
			private double offset_;
			private Color color_ = Color.ByLayer;
			private DxfObjectReference lineTypeRef_ = DxfObjectReference.Null;

			/// <summary>
			/// Initializes a line at offset 0 with the line type "ByLayer" of the model.
			/// </summary>
			public Element( DxfModel model )
			{
				LineType = model == null ? null : model.ByLayerLineType;
			}

			/// <summary>
			/// Initializes a line at the offset with the colour and line type.
			/// </summary>
			public Element( double offset, Color color, DxfLineType lineType )
			{
				offset_ = offset;
				color_ = color;
				LineType = lineType;
			}

			/// <summary>Gets or sets the offset from the multiline's axis (DXF group code 49).</summary>
			public double Offset
			{
				get { return offset_; }
				set { offset_ = value; }
			}

			/// <summary>Gets or sets the colour (DXF group code 62).</summary>
			public Color Color
			{
				get { return color_; }
				set { color_ = value; }
			}

			/// <summary>Gets or sets the line type (DXF group code 6).</summary>
			public DxfLineType LineType
			{
				get { return (DxfLineType)lineTypeRef_.Value; }
				set { lineTypeRef_ = DxfObjectReference.GetReference( value ); }
			}
		}
	}
}
