using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A line type: a repeating pattern of dashes, gaps, dots and embedded shapes or texts along
	/// a line. A line type without elements draws continuous.
	/// </summary>
	public partial class DxfLineType : DxfTableRecord
	{
		/// <summary>
		/// The name of the continuous line type.
		/// </summary>
		public const string ContinuousName = "Continuous";
		/// <summary>
		/// The name of the line type that stands for the line type of the entity's layer.
		/// </summary>
		public const string ByLayerName = "ByLayer";
		/// <summary>
		/// The name of the line type that stands for the line type of the entity's block reference.
		/// </summary>
		public const string ByBlockName = "ByBlock";

		private string description_ = string.Empty;
		private readonly List<Element> elements_ = new List<Element>();

		/// <summary>
		/// Initializes a line type without a name.
		/// </summary>
		public DxfLineType()
		{
		}

		/// <summary>
		/// Initializes a line type with the specified name and pattern lengths: a positive
		/// length is a dash, a negative one a gap, zero a dot.
		/// </summary>
		public DxfLineType( string name, params double[] lengths )
			: base( name )
		{
			foreach ( double length in lengths )
				elements_.Add( new Element( length ) );
		}

		/// <summary>
		/// Gets or sets the description, for example "__ __ __".
		/// </summary>
		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}

		/// <summary>
		/// Gets the pattern elements in their order along the line.
		/// </summary>
		public List<Element> Elements
		{
			get { return elements_; }
		}

		/// <summary>
		/// Gets the length of one repetition of the pattern: the sum of the absolute element
		/// lengths.
		/// </summary>
		public double TotalLength
		{
			get
			{
				double total = 0;
				foreach ( Element element in elements_ )
					total += System.Math.Abs( element.Length );
				return total;
			}
		}

		/// <summary>
		/// Gets whether the line type draws continuous: it has no elements or a pattern of zero
		/// length.
		/// </summary>
		public bool IsContinuous
		{
			get { return elements_.Count == 0 || TotalLength == 0; }
		}

		/// <summary>
		/// Gets whether the line type is drawn as one solid line: it is continuous, or its pattern
		/// has no gap.
		/// </summary>
		public bool Solid
		{
			get
			{
				foreach ( Element element in elements_ )
				{
					if ( element.Length < 0 || element.IsShape || element.IsText )
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Gets whether an element of the pattern embeds a shape or a text.
		/// </summary>
		public bool HasShapes
		{
			get
			{
				foreach ( Element element in elements_ )
				{
					if ( element.IsShape || element.IsText )
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns the clone of this line type in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfLineType clone = (DxfLineType)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLineType();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the description and the elements of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfLineType lineType = (DxfLineType)from;
			description_ = lineType.description_;
			elements_.Clear();
			foreach ( Element element in lineType.elements_ )
				elements_.Add( element.Clone( cloneContext ) );
		}

		/// <summary>
		/// The kind of an element (DXF group code 74, bit values).
		/// </summary>
		[System.Flags]
		public enum ElementType : short
		{
			/// <summary>A plain dash, gap or dot.</summary>
			None = 0,
			/// <summary>The rotation is absolute, not relative to the line direction.</summary>
			IsRotationAbsolute = 1,
			/// <summary>The element embeds a text.</summary>
			IsText = 2,
			/// <summary>The element embeds a shape of the text style's shape file.</summary>
			IsShape = 4,
		}

		/// <summary>
		/// One element of a line type pattern.
		/// </summary>
		public partial class Element
		{
			private double length_;
			private ElementType elementType_;
			private short shapeNumber_;
			private DxfObjectReference textStyleRef_ = DxfObjectReference.Null;
			private double scale_ = 1;
			private double rotation_;
			private Vector2D offset_;
			private string text_;

			/// <summary>
			/// Initializes a dot.
			/// </summary>
			public Element()
			{
			}

			/// <summary>
			/// Initializes a dash (positive length), a gap (negative length) or a dot (zero).
			/// </summary>
			public Element( double length )
			{
				length_ = length;
			}

			/// <summary>Gets or sets the length: positive for a dash, negative for a gap, zero for a dot.</summary>
			public double Length
			{
				get { return length_; }
				set { length_ = value; }
			}

			/// <summary>Gets or sets the kind of the element.</summary>
			public ElementType ElementType
			{
				get { return elementType_; }
				set { elementType_ = value; }
			}

			/// <summary>Gets whether the element embeds a shape.</summary>
			public bool IsShape
			{
				get { return ( elementType_ & ElementType.IsShape ) != 0; }
			}

			/// <summary>Gets whether the element embeds a text.</summary>
			public bool IsText
			{
				get { return ( elementType_ & ElementType.IsText ) != 0; }
			}

			/// <summary>Gets or sets the number of the embedded shape in the text style's shape file.</summary>
			public short ShapeNumber
			{
				get { return shapeNumber_; }
				set { shapeNumber_ = value; }
			}

			/// <summary>Gets or sets the text style of the embedded shape or text.</summary>
			public DxfTextStyle TextStyle
			{
				get { return (DxfTextStyle)textStyleRef_.Value; }
				set { textStyleRef_ = DxfObjectReference.GetReference( value ); }
			}

			/// <summary>Gets or sets the scale of the embedded shape or text.</summary>
			public double Scale
			{
				get { return scale_; }
				set { scale_ = value; }
			}

			/// <summary>Gets or sets the rotation of the embedded shape or text in radians.</summary>
			public double Rotation
			{
				get { return rotation_; }
				set { rotation_ = value; }
			}

			/// <summary>Gets or sets the offset of the embedded shape or text from the element's start.</summary>
			public Vector2D Offset
			{
				get { return offset_; }
				set { offset_ = value; }
			}

			/// <summary>Gets or sets the embedded text.</summary>
			public string Text
			{
				get { return text_; }
				set { text_ = value; }
			}

			/// <summary>
			/// Returns a copy whose text style is resolved in the target model of
			/// <paramref name="cloneContext"/>.
			/// </summary>
			public Element Clone( CloneContext cloneContext )
			{
				Element clone = (Element)MemberwiseClone();
				clone.textStyleRef_ = DxfObjectReference.GetReference( CloneResolver.ResolveTextStyle( cloneContext, TextStyle ) );
				return clone;
			}
		}
	}
}
