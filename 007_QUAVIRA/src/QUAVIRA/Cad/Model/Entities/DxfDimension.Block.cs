using System.Collections.Generic;
using System.Globalization;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfDimension
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		protected DxfDimension()
		{
		}

		/// <summary>
		/// Constructor taking the dimension style.
		/// </summary>
		protected DxfDimension( DxfDimensionStyle dimensionStyle )
		{
			dimensionStyle_ = dimensionStyle;
		}

		/// <summary>
		/// The measured value, before the style's linear scale factor.
		/// </summary>
		internal virtual double GetMeasurement()
		{
			return measurement_;
		}

		/// <summary>
		/// Adds the lines, arrows and text of the dimension, in world coordinates, to
		/// <paramref name="entities"/>.
		/// </summary>
		internal virtual void CreateBlockEntities( IList<DxfEntity> entities, string text )
		{
		}

		/// <summary>
		/// <paramref name="measurement"/> as the dimension style writes it: scaled by the linear
		/// scale factor, with the style's number of decimal places and decimal separator.
		/// </summary>
		public string FormatMeasurement( double measurement )
		{
			DxfDimensionStyle style = dimensionStyle_;
			int decimals = style == null ? 4 : style.DecimalPlaces;
			double scale = style == null || style.LinearScaleFactor == 0 ? 1 : style.LinearScaleFactor;
			string result = ( measurement * scale ).ToString( "F" + decimals, CultureInfo.InvariantCulture );
			if ( style != null && style.DecimalSeparator != '.' && style.DecimalSeparator != '\0' )
				result = result.Replace( '.', style.DecimalSeparator );
			return result;
		}

		/// <summary>
		/// The text shown: <see cref="Text"/> where set, with "&lt;&gt;" standing for the
		/// measurement, else the formatted measurement.
		/// </summary>
		public string GetDisplayText()
		{
			string measurement = FormatMeasurement( measurement_ );
			if ( string.IsNullOrEmpty( text_ ) )
				return measurement;
			return text_.Replace( "<>", measurement );
		}

		/// <summary>
		/// Measures the dimension and makes its block: the extension lines, the dimension line,
		/// the arrows and the measurement text, drawn with the dimension style.
		/// </summary>
		public void GenerateBlock()
		{
			measurement_ = GetMeasurement();
			DxfBlock block = new DxfBlock( "*D" );
			List<DxfEntity> entities = new List<DxfEntity>();
			CreateBlockEntities( entities, GetDisplayText() );
			foreach ( DxfEntity entity in entities )
				block.Entities.Add( entity );
			block_ = block;
		}

		/// <summary>
		/// The entities of the block, made first where there is none.
		/// </summary>
		IEnumerable<DxfEntity> GetBlockEntities()
		{
			if ( block_ == null )
				GenerateBlock();
			return block_.Entities;
		}

		/// <summary>
		/// Style value scaled by the overall scale factor of the style.
		/// </summary>
		double Scaled( double value )
		{
			double scale = dimensionStyle_ == null || dimensionStyle_.ScaleFactor == 0 ? 1 : dimensionStyle_.ScaleFactor;
			return value * scale;
		}

		/// <summary>
		/// A line of the block in <paramref name="color"/>.
		/// </summary>
		static DxfLine CreateLine( Point3D start, Point3D end, Color? color )
		{
			DxfLine line = new DxfLine( start, end );
			if ( color.HasValue )
				line.Color = EntityColor.CreateFrom( color.Value );
			return line;
		}

		/// <summary>
		/// A filled arrow head with its tip at <paramref name="tip"/>, pointing along
		/// <paramref name="direction"/>; its length is the arrow size, its width a third of it.
		/// </summary>
		DxfSolid CreateArrow( Point3D tip, Vector3D direction, Vector3D normal )
		{
			double size = Scaled( dimensionStyle_ == null ? 0.18 : dimensionStyle_.ArrowSize );
			Vector3D side = Vector3D.CrossProduct( normal, direction ).GetUnit() * ( size / 6 );
			Point3D back = tip - direction.GetUnit() * size;
			DxfSolid solid = new DxfSolid();
			solid.Points.Add( tip );
			solid.Points.Add( back + side );
			solid.Points.Add( back - side );
			solid.Points.Add( back - side );
			solid.ZAxis = normal;
			if ( dimensionStyle_ != null )
				solid.Color = EntityColor.CreateFrom( dimensionStyle_.DimensionLineColor );
			return solid;
		}

		/// <summary>
		/// The extension lines, the dimension line between <paramref name="d1"/> and
		/// <paramref name="d2"/> with an arrow at each end, and <paramref name="text"/> centered
		/// above its middle, for the defining points <paramref name="p1"/> and
		/// <paramref name="p2"/>.
		/// </summary>
		internal void CreateLinearBlockEntities( IList<DxfEntity> entities, string text, Point3D p1, Point3D p2, Point3D d1, Point3D d2 )
		{
			DxfDimensionStyle style = dimensionStyle_;
			Color? extensionColor = style == null ? (Color?)null : style.ExtensionLineColor;
			Color? lineColor = style == null ? (Color?)null : style.DimensionLineColor;
			double offset = Scaled( style == null ? 0.0625 : style.ExtensionLineOffset );
			double extension = Scaled( style == null ? 0.18 : style.ExtensionLineExtension );
			Vector3D normal = zAxis_;
			// Extension lines run from near the defining points past the dimension line.
			foreach ( Point3D[] pair in new[] { new[] { p1, d1 }, new[] { p2, d2 } } )
			{
				Vector3D along = pair[1] - pair[0];
				double length = along.GetLength();
				if ( length > 0 )
				{
					Vector3D unit = along / length;
					entities.Add( CreateLine( pair[0] + unit * offset, pair[1] + unit * extension, extensionColor ) );
				}
			}
			entities.Add( CreateLine( d1, d2, lineColor ) );
			Vector3D direction = d2 - d1;
			if ( direction.GetLength() > 0 )
			{
				entities.Add( CreateArrow( d1, -direction, normal ) );
				entities.Add( CreateArrow( d2, direction, normal ) );
			}
			// The text sits above the middle of the dimension line, reading along it from left
			// to right.
			Vector3D textDirection = direction.GetLength() > 0 ? direction.GetUnit() : Vector3D.XAxis;
			if ( textDirection.X < -1e-9 || ( System.Math.Abs( textDirection.X ) <= 1e-9 && textDirection.Y < 0 ) )
				textDirection = -textDirection;
			Vector3D up = Vector3D.CrossProduct( normal, textDirection ).GetUnit();
			double gap = Scaled( style == null ? 0.09 : System.Math.Abs( style.DimensionLineGap ) );
			double height = Scaled( style == null ? 0.18 : style.TextHeight );
			Point3D middle = d1 + 0.5 * direction;
			DxfMText mtext = new DxfMText();
			mtext.Text = text;
			mtext.Height = height;
			mtext.AttachmentPoint = AttachmentPoint.BottomCenter;
			mtext.InsertionPoint = middle + up * gap;
			mtext.XAxis = textDirection;
			mtext.ZAxis = normal;
			if ( style != null )
				mtext.Color = EntityColor.CreateFrom( style.TextColor );
			entities.Add( mtext );
			textMiddlePoint_ = middle + up * ( gap + 0.5 * height );
		}

		/// <summary>
		/// Draws the entities of the dimension's block.
		/// </summary>
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			foreach ( DxfEntity entity in GetBlockEntities() )
				entity.DrawInternal( context, graphicsFactory );
		}

		/// <inheritdoc cref="DrawInternal(DrawContext.Wireframe, IWireframeGraphicsFactory)" />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			foreach ( DxfEntity entity in GetBlockEntities() )
				entity.DrawInternal( context, graphicsFactory );
		}

		/// <inheritdoc cref="DrawInternal(DrawContext.Wireframe, IWireframeGraphicsFactory)" />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			foreach ( DxfEntity entity in GetBlockEntities() )
				entity.DrawInternal( context, graphicsFactory );
		}

		public partial class Aligned
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public Aligned()
			{
			}

			/// <summary>
			/// Constructor taking the dimension style.
			/// </summary>
			public Aligned( DxfDimensionStyle dimensionStyle )
				: base( dimensionStyle )
			{
			}

			/// <summary>
			/// The direction the distance is measured along: from the first to the second point.
			/// </summary>
			internal virtual Vector3D GetMeasureDirection()
			{
				Vector3D direction = extensionLine2StartPoint_ - extensionLine1StartPoint_;
				return direction.GetLength() > 0 ? direction.GetUnit() : Vector3D.XAxis;
			}

			/// <summary>
			/// The distance of the two points along the measure direction.
			/// </summary>
			internal override double GetMeasurement()
			{
				return System.Math.Abs( Vector3D.DotProduct( extensionLine2StartPoint_ - extensionLine1StartPoint_, GetMeasureDirection() ) );
			}

			/// <summary>
			/// The dimension line runs through <see cref="DimensionLineLocation"/>, along the
			/// measure direction, between the feet of the two points.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				Vector3D direction = GetMeasureDirection();
				Point3D d1 = dimensionLineLocation_ + direction * Vector3D.DotProduct( extensionLine1StartPoint_ - dimensionLineLocation_, direction );
				Point3D d2 = dimensionLineLocation_ + direction * Vector3D.DotProduct( extensionLine2StartPoint_ - dimensionLineLocation_, direction );
				CreateLinearBlockEntities( entities, text, extensionLine1StartPoint_, extensionLine2StartPoint_, d1, d2 );
			}
		}

		public partial class Linear
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public Linear()
			{
			}

			/// <summary>
			/// Constructor taking the dimension style.
			/// </summary>
			public Linear( DxfDimensionStyle dimensionStyle )
				: base( dimensionStyle )
			{
			}

			/// <summary>
			/// A rotated dimension measures along its rotation angle.
			/// </summary>
			internal override Vector3D GetMeasureDirection()
			{
				return new Vector3D( System.Math.Cos( rotation_ ), System.Math.Sin( rotation_ ), 0 );
			}
		}
	}
}
