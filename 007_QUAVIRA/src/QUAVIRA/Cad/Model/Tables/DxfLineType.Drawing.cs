using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// What the drawing code asks of a line type: whether it has a pattern to draw, and the
	/// shapes and texts of its elements.
	/// </summary>
	public partial class DxfLineType
	{
		/// <summary>
		/// Gets whether the pattern has a length, so that it is laid out along the lines drawn
		/// with it.
		/// </summary>
		public bool HasNonZeroLength( DxfModel model )
		{
			return TotalLength > 0;
		}

		/// <summary>
		/// Gets whether the line type is drawn as a pattern along the lines in model space
		/// coordinates: it has a length or, with <paramref name="considerShapes"/>, shapes or
		/// texts to place.
		/// </summary>
		public bool IsRenderedInModelSpace( DxfModel model, bool considerShapes = true )
		{
			return HasNonZeroLength( model ) || considerShapes && HasShapes;
		}

		/// <summary>
		/// Gets whether lines of this type are drawn unchanged in a perspective view: the line
		/// type has no pattern to lay out.
		/// </summary>
		public bool IsDrawWithPerspectiveMode( DxfModel model, bool considerShapes = true )
		{
			return !IsRenderedInModelSpace( model, considerShapes );
		}

		/// <summary>
		/// Gets whether the line drawn with this type is continuous: the pattern has no gap. With
		/// <paramref name="allowShapes"/> false, an element with a shape or text makes it not
		/// continuous either; with true the shapes and texts are placed along the continuous line.
		/// </summary>
		public bool ApproximatesContinuousType( DxfModel model, bool allowShapes = true )
		{
			foreach ( Element element in elements_ )
			{
				if ( element.Length < 0 || !allowShapes && ( element.IsShape || element.IsText ) )
					return false;
			}
			return true;
		}

		public partial class Element
		{
			private FillableShape2D extendedShape_;

			/// <summary>
			/// Gets the outline of the embedded shape or text at unit scale, as last computed by
			/// <see cref="UpdateLength"/> or <see cref="GetExtendedShape"/>; null when there is
			/// none.
			/// </summary>
			public FillableShape2D ExtendedShape
			{
				get { return extendedShape_; }
			}

			/// <summary>
			/// Returns the outline of the embedded shape or text at unit scale, computed with the
			/// fonts of the model when first asked for; null when the element has none or its font
			/// is not found.
			/// </summary>
			public FillableShape2D GetExtendedShape( DxfModel model )
			{
				if ( extendedShape_ == null )
					UpdateLength( model );
				return extendedShape_;
			}

			/// <summary>
			/// Computes the outline of the embedded shape or text again, after the text style or
			/// the text of the element was set.
			/// </summary>
			public void UpdateLength( DxfModel model )
			{
				extendedShape_ = null;
				DxfTextStyle textStyle = TextStyle;
				if ( model == null || textStyle == null )
					return;
				if ( IsShape )
				{
					ShxFile file = model.GetShxFile( textStyle.FontFilename, null );
					ShxShape shape = file == null ? null : file.GetShapeByIndex( (ushort)shapeNumber_ );
					if ( shape != null )
					{
						Point2D advance;
						extendedShape_ = new FillableShape2D( shape.GetGlyphShape( false, out advance, null ), false );
					}
				}
				else if ( IsText && !string.IsNullOrEmpty( text_ ) )
				{
					TextStyle style = new TextStyle( model );
					style.FontName = textStyle.FontFilename;
					style.Height = 1;
					style.WidthFactor = textStyle.WidthFactor;
					ILayoutedText text = style.Font.GetText( text_, Color.ByLayer, false );
					extendedShape_ = new FillableShape2D( text.TransformedPath, text.Filled );
				}
			}

			/// <summary>
			/// Returns the transformation of the outline of <see cref="GetExtendedShape"/> to the
			/// coordinates of the line at the element's start, the line along the X axis: scaled
			/// by the element's scale, rotated and moved by its offset, all scaled by
			/// <paramref name="lineTypeScale"/>.
			/// </summary>
			public Matrix3D GetShapeInsertionTransformation( double lineTypeScale )
			{
				double scale = scale_ * lineTypeScale;
				Matrix3D scaling = new Matrix3D(
					scale, 0, 0,
					0, scale, 0,
					0, 0, 1 );
				return Transformation3D.Translation( offset_.X * lineTypeScale, offset_.Y * lineTypeScale ) *
					Transformation3D.Rotate( rotation_ ) * scaling;
			}
		}
	}
}
