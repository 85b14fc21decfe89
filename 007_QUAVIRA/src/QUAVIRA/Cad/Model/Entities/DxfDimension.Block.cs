using System.Collections.Generic;
using System.Globalization;
using QUAVIRA.Cad.Base;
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
		public virtual string FormatMeasurement( double measurement )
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
		/// An extension line from near <paramref name="from"/> to a little past
		/// <paramref name="to"/>, by the style's offset and extension.
		/// </summary>
		void AddExtensionLine( IList<DxfEntity> entities, Point3D from, Point3D to )
		{
			DxfDimensionStyle style = dimensionStyle_;
			Vector3D along = to - from;
			double length = along.GetLength();
			if ( length <= 0 )
				return;
			Vector3D unit = along / length;
			double offset = Scaled( style == null ? 0.0625 : style.ExtensionLineOffset );
			double extension = Scaled( style == null ? 0.18 : style.ExtensionLineExtension );
			entities.Add( CreateLine( from + unit * offset, to + unit * extension, style?.ExtensionLineColor ) );
		}

		/// <summary>
		/// <paramref name="text"/> reading along <paramref name="direction"/> from left to right:
		/// centered above <paramref name="point"/>, or, <paramref name="beyond"/>, starting just
		/// past it.
		/// </summary>
		void AddText( IList<DxfEntity> entities, string text, Point3D point, Vector3D direction, bool beyond )
		{
			DxfDimensionStyle style = dimensionStyle_;
			Vector3D textDirection = direction.GetLength() > 0 ? direction.GetUnit() : Vector3D.XAxis;
			bool flipped = textDirection.X < -1e-9 || ( System.Math.Abs( textDirection.X ) <= 1e-9 && textDirection.Y < 0 );
			if ( flipped )
				textDirection = -textDirection;
			Vector3D up = Vector3D.CrossProduct( zAxis_, textDirection ).GetUnit();
			double gap = Scaled( style == null ? 0.09 : System.Math.Abs( style.DimensionLineGap ) );
			double height = Scaled( style == null ? 0.18 : style.TextHeight );
			DxfMText mtext = new DxfMText();
			mtext.Text = text;
			mtext.Height = height;
			mtext.AttachmentPoint = beyond ? ( flipped ? AttachmentPoint.MiddleRight : AttachmentPoint.MiddleLeft ) : AttachmentPoint.BottomCenter;
			mtext.InsertionPoint = beyond ? point + ( flipped ? -textDirection : textDirection ) * gap : point + up * gap;
			mtext.XAxis = textDirection;
			mtext.ZAxis = zAxis_;
			if ( style != null )
				mtext.Color = EntityColor.CreateFrom( style.TextColor );
			entities.Add( mtext );
			textMiddlePoint_ = beyond ? mtext.InsertionPoint : point + up * ( gap + 0.5 * height );
		}

		/// <summary>
		/// The extension lines, the dimension line between <paramref name="d1"/> and
		/// <paramref name="d2"/> with an arrow at each end, and <paramref name="text"/> centered
		/// above its middle, for the defining points <paramref name="p1"/> and
		/// <paramref name="p2"/>.
		/// </summary>
		internal void CreateLinearBlockEntities( IList<DxfEntity> entities, string text, Point3D p1, Point3D p2, Point3D d1, Point3D d2 )
		{
			// Extension lines run from near the defining points past the dimension line.
			AddExtensionLine( entities, p1, d1 );
			AddExtensionLine( entities, p2, d2 );
			entities.Add( CreateLine( d1, d2, dimensionStyle_?.DimensionLineColor ) );
			Vector3D direction = d2 - d1;
			if ( direction.GetLength() > 0 )
			{
				entities.Add( CreateArrow( d1, -direction, zAxis_ ) );
				entities.Add( CreateArrow( d2, direction, zAxis_ ) );
			}
			AddText( entities, text, d1 + 0.5 * direction, direction, false );
		}

		/// <summary>
		/// The angle (radians, counter-clockwise about the normal) from the ray from
		/// <paramref name="vertex"/> through <paramref name="p1"/> to the ray through
		/// <paramref name="p2"/>, on the side of <paramref name="arcPoint"/>; <paramref name="start"/>
		/// is the angle of its first ray in the dimension's coordinate system.
		/// </summary>
		double GetSweep( Point3D vertex, Point3D p1, Point3D p2, Point3D arcPoint, out double start )
		{
			Matrix4D toOcs = DxfUtil.GetToWCSTransform( zAxis_ ).GetInverse();
			Vector3D v1 = toOcs.Transform( p1 - vertex ), v2 = toOcs.Transform( p2 - vertex ), q = toOcs.Transform( arcPoint - vertex );
			double twoPi = 2 * System.Math.PI;
			start = System.Math.Atan2( v1.Y, v1.X );
			double sweep = ( System.Math.Atan2( v2.Y, v2.X ) - start + 2 * twoPi ) % twoPi;
			if ( ( System.Math.Atan2( q.Y, q.X ) - start + 2 * twoPi ) % twoPi <= sweep )
				return sweep;
			start += sweep;
			return twoPi - sweep;
		}

		/// <summary>
		/// The dimension arc about <paramref name="vertex"/> through <paramref name="arcPoint"/>,
		/// between the rays through <paramref name="p1"/> and <paramref name="p2"/> (see
		/// <see cref="GetSweep"/>), with an arrow at each end, an extension line to each end from
		/// the nearer end of its defining segment (<paramref name="segment1"/>,
		/// <paramref name="segment2"/>) where the arc misses the segment, and
		/// <paramref name="text"/> above the arc's middle.
		/// </summary>
		internal void CreateAngularBlockEntities( IList<DxfEntity> entities, string text, Point3D vertex, Point3D p1, Point3D p2, Point3D arcPoint, Point3D[] segment1, Point3D[] segment2 )
		{
			double start, sweep = GetSweep( vertex, p1, p2, arcPoint, out start ), radius = ( arcPoint - vertex ).GetLength();
			Matrix4D toWcs = DxfUtil.GetToWCSTransform( zAxis_ );
			DxfArc arc = new DxfArc( toWcs.GetInverse().Transform( vertex ), radius, start, start + sweep );
			arc.ZAxis = zAxis_;
			if ( dimensionStyle_ != null )
				arc.Color = EntityColor.CreateFrom( dimensionStyle_.DimensionLineColor );
			entities.Add( arc );
			foreach ( Point3D[] segment in new[] { segment1, segment2 } )
			{
				// The arc's end on the ray of this segment's defining point.
				Vector3D ray = ( ( segment == segment1 ? p1 : p2 ) - vertex ).GetUnit();
				Point3D arcEnd = vertex + ray * radius;
				double t0 = Vector3D.DotProduct( segment[0] - vertex, ray ), t1 = Vector3D.DotProduct( segment[1] - vertex, ray );
				if ( radius < System.Math.Min( t0, t1 ) || radius > System.Math.Max( t0, t1 ) )
					AddExtensionLine( entities, System.Math.Abs( t0 - radius ) < System.Math.Abs( t1 - radius ) ? segment[0] : segment[1], arcEnd );
			}
			// The arrows point along the arc, away from it; the text reads along its middle.
			Vector3D Unit( double angle ) => toWcs.Transform( new Vector3D( System.Math.Cos( angle ), System.Math.Sin( angle ), 0 ) );
			double end = start + sweep, middle = start + 0.5 * sweep, quarter = 0.5 * System.Math.PI;
			entities.Add( CreateArrow( vertex + Unit( start ) * radius, -Unit( start + quarter ), zAxis_ ) );
			entities.Add( CreateArrow( vertex + Unit( end ) * radius, Unit( end + quarter ), zAxis_ ) );
			AddText( entities, text, vertex + Unit( middle ) * radius, Unit( middle + quarter ), false );
		}

		/// <summary>
		/// An angle as the style writes it: in its angular unit, with its angular decimal places.
		/// </summary>
		internal string FormatAngle( double angle )
		{
			AngularUnit unit = dimensionStyle_ == null ? AngularUnit.DecimalDegrees : dimensionStyle_.AngularUnit;
			int decimals = dimensionStyle_ == null ? 0 : dimensionStyle_.AngularDimensionDecimalPlaces;
			double value = unit == AngularUnit.Radians ? angle : unit == AngularUnit.Gradians ? angle * 200 / System.Math.PI : angle * 180 / System.Math.PI;
			return value.ToString( "F" + decimals, CultureInfo.InvariantCulture ) + ( unit == AngularUnit.Radians ? "r" : unit == AngularUnit.Gradians ? "g" : "%%d" );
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
			public partial class Angular3Point
		{
			/// <summary>
			/// The angle at the vertex between the two points, on the side of the arc point.
			/// </summary>
			internal override double GetMeasurement()
			{
				double start;
				return GetSweep( angleVertex_, extensionLine1StartPoint_, extensionLine2StartPoint_, dimensionLineArcPoint_, out start );
			}

			/// <inheritdoc />
			public override string FormatMeasurement( double measurement ) => FormatAngle( measurement );

			/// <summary>
			/// The dimension arc through the arc point, its extension lines running out from the
			/// two points.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				CreateAngularBlockEntities( entities, text, angleVertex_, extensionLine1StartPoint_, extensionLine2StartPoint_, dimensionLineArcPoint_,
					new[] { angleVertex_, extensionLine1StartPoint_ }, new[] { angleVertex_, extensionLine2StartPoint_ } );
			}
		}

		public partial class Angular4Point
		{
			/// <summary>
			/// Where the two lines meet, and a point on the ray of each that bounds the angle
			/// holding the arc point; false for parallel lines.
			/// </summary>
			bool GetRays( out Point3D vertex, out Point3D p1, out Point3D p2 )
			{
				Matrix4D toOcs = DxfUtil.GetToWCSTransform( ZAxis ).GetInverse();
				Vector3D u1 = toOcs.Transform( extensionLine1EndPoint_ - extensionLine1StartPoint_ ), u2 = toOcs.Transform( extensionLine2EndPoint_ - extensionLine2StartPoint_ );
				Vector3D w = toOcs.Transform( extensionLine2StartPoint_ - extensionLine1StartPoint_ );
				double det = u1.X * u2.Y - u1.Y * u2.X;
				vertex = p1 = p2 = extensionLine1StartPoint_;
				if ( System.Math.Abs( det ) < 1e-12 * u1.GetLength() * u2.GetLength() )
					return false;
				vertex = extensionLine1StartPoint_ + ( extensionLine1EndPoint_ - extensionLine1StartPoint_ ) * ( ( w.X * u2.Y - w.Y * u2.X ) / det );
				// The arc point as a sum of the two directions: their signs pick the angle.
				Vector3D q = toOcs.Transform( dimensionLineArcPoint_ - vertex );
				p1 = vertex + ( extensionLine1EndPoint_ - extensionLine1StartPoint_ ) * System.Math.Sign( ( q.X * u2.Y - q.Y * u2.X ) / det );
				p2 = vertex + ( extensionLine2EndPoint_ - extensionLine2StartPoint_ ) * System.Math.Sign( ( u1.X * q.Y - u1.Y * q.X ) / det );
				return true;
			}

			/// <summary>
			/// The angle between the two lines that holds the arc point.
			/// </summary>
			internal override double GetMeasurement()
			{
				Point3D vertex, p1, p2;
				double start;
				return GetRays( out vertex, out p1, out p2 ) ? GetSweep( vertex, p1, p2, dimensionLineArcPoint_, out start ) : 0;
			}

			/// <inheritdoc />
			public override string FormatMeasurement( double measurement ) => FormatAngle( measurement );

			/// <summary>
			/// The dimension arc through the arc point about where the lines meet, with extension
			/// lines from the lines' nearer ends where the arc misses them.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				Point3D vertex, p1, p2;
				if ( GetRays( out vertex, out p1, out p2 ) )
					CreateAngularBlockEntities( entities, text, vertex, p1, p2, dimensionLineArcPoint_,
						new[] { extensionLine1StartPoint_, extensionLine1EndPoint_ }, new[] { extensionLine2StartPoint_, extensionLine2EndPoint_ } );
			}
		}

		public partial class Arc
		{
			/// <summary>
			/// The length of the arc about the center between the two points, on the side of the
			/// arc point.
			/// </summary>
			internal override double GetMeasurement()
			{
				double start;
				return GetSweep( center_, extensionLine1StartPoint_, extensionLine2StartPoint_, dimensionLineArcPoint_, out start ) * ( extensionLine1StartPoint_ - center_ ).GetLength();
			}

			/// <summary>
			/// The length, with the arc symbol before it where the style puts it there.
			/// </summary>
			public override string FormatMeasurement( double measurement )
			{
				bool symbol = DimensionStyle == null || DimensionStyle.ArcLengthSymbolPosition == ArcLengthSymbolPosition.BeforeDimensionText;
				return ( symbol ? "\\U+2312" : string.Empty ) + base.FormatMeasurement( measurement );
			}

			/// <summary>
			/// The dimension arc through the arc point, extension lines from the ends of the
			/// measured arc, and the leader where there is one.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				CreateAngularBlockEntities( entities, text, center_, extensionLine1StartPoint_, extensionLine2StartPoint_, dimensionLineArcPoint_,
					new[] { extensionLine1StartPoint_, extensionLine1StartPoint_ }, new[] { extensionLine2StartPoint_, extensionLine2StartPoint_ } );
				if ( hasLeader_ )
					entities.Add( CreateLine( leaderPoint1_, leaderPoint2_, DimensionStyle?.DimensionLineColor ) );
			}
		}

		public partial class Diametric
		{
			/// <summary>
			/// The distance of the two points on the circle.
			/// </summary>
			internal override double GetMeasurement()
			{
				return ( arcLineIntersectionPoint2_ - arcLineIntersectionPoint1_ ).GetLength();
			}

			/// <inheritdoc />
			public override string FormatMeasurement( double measurement ) => "%%c" + base.FormatMeasurement( measurement );

			/// <summary>
			/// The dimension line across the circle, with an arrow at each end.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				CreateLinearBlockEntities( entities, text, arcLineIntersectionPoint1_, arcLineIntersectionPoint2_, arcLineIntersectionPoint1_, arcLineIntersectionPoint2_ );
			}
		}

		public partial class Radial
		{
			/// <summary>
			/// The distance from the center to the point on the circle.
			/// </summary>
			internal override double GetMeasurement()
			{
				return ( arcLineIntersectionPoint_ - center_ ).GetLength();
			}

			/// <inheritdoc />
			public override string FormatMeasurement( double measurement ) => "R" + base.FormatMeasurement( measurement );

			/// <summary>
			/// The dimension line from the center to the circle, with the arrow on the circle.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				Vector3D direction = arcLineIntersectionPoint_ - center_;
				entities.Add( CreateLine( center_, arcLineIntersectionPoint_, DimensionStyle?.DimensionLineColor ) );
				if ( direction.GetLength() > 0 )
					entities.Add( CreateArrow( arcLineIntersectionPoint_, direction, ZAxis ) );
				AddText( entities, text, center_ + 0.5 * direction, direction, false );
			}
		}

		public partial class Ordinate
		{
			/// <summary>
			/// The X or Y distance of the feature from the origin, in the dimension's coordinate
			/// system.
			/// </summary>
			internal override double GetMeasurement()
			{
				Vector3D offset = DxfUtil.GetToWCSTransform( ZAxis ).GetInverse().Transform( featurePosition_ - ucsOrigin_ );
				return System.Math.Abs( showX_ ? offset.X : offset.Y );
			}

			/// <summary>
			/// The leader from the feature to its end, and the text just past the end.
			/// </summary>
			internal override void CreateBlockEntities( IList<DxfEntity> entities, string text )
			{
				entities.Add( CreateLine( featurePosition_, leaderEndPoint_, DimensionStyle?.ExtensionLineColor ) );
				AddText( entities, text, leaderEndPoint_, leaderEndPoint_ - featurePosition_, true );
			}
		}
	}
}
