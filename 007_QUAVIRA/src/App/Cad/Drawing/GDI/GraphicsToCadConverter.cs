/*
 * Records GDI-style drawing calls as DXF entities instead of pixels: lines, strings and arcs
 * become DxfLine, DxfText, DxfCircle, DxfArc or DxfEllipse objects appended to Entities, with Y
 * negated because GDI's Y axis points down. Text styles are looked up in the model by font name
 * and added when missing. A private 1x1 bitmap backs a Graphics used only for MeasureString, so
 * measuring works only until Dispose releases both.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Convert GDI drawing operations to synthesized CAD model.
	/// </summary>
	public class GraphicsToCadConverter : IDisposable
	{
		/// <summary>
		/// The CAD model where converted drawing operations will end up.
		/// </summary>
		public DxfModel Model
		{
			get { return model_; }
		}

		/// <summary>
		/// The CAD model where converted entities will end up.
		/// </summary>
		public List<DxfEntity> Entities
		{
			get { return entities_; }
		}

		public GraphicsToCadConverter(DxfModel model)
		{
			model_ = model;
			// Field initializers run before the constructor body, so bitmap_ already holds the 1x1
			// bitmap here.
			graphics_ = System.Drawing.Graphics.FromImage(bitmap_);
			graphics_.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
		}

		public void DrawLine(System.Drawing.Pen pen, System.Drawing.Point pt1, System.Drawing.Point pt2)
		{
			// Negating Y flips GDI's downward axis; pixel (10, 20) becomes (10, -20).
			DxfLine line = new DxfLine(
				EntityColor.CreateFrom(pen.Color), new Point2D(pt1.X, -pt1.Y),
				new Point2D(pt2.X, -pt2.Y));
			entities_.Add(line);
		}

		public System.Drawing.SizeF MeasureString(string text, System.Drawing.Font font)
		{
			return graphics_.MeasureString(text, font);
		}

		public void DrawString(string s, System.Drawing.Font font, System.Drawing.Brush brush, System.Drawing.PointF point)
		{
			DxfText text = new DxfText(s, new Point3D(point.X, -point.Y, 0), font.Size);
			text.AlignmentPoint2 = text.AlignmentPoint1;
			text.VerticalAlignment = TextVerticalAlignment.Top;
			// Text style of same name?
			DxfTextStyle textStyle = null;
			// Styles are matched on FontFilename against font.Name; when none matches, a new style
			// built from font.Name is added to the model.
			foreach (DxfTextStyle ts in model_.TextStyles)
			{
				if (ts.FontFilename == font.Name)
				{
					textStyle = ts;
					break;
				}
			}
			if (textStyle == null)
			{
				textStyle = new DxfTextStyle(font.Name, font.Name);
				model_.TextStyles.Add(textStyle);
			}
			text.Style = textStyle;

			// Only a SolidBrush has a single color to copy; any other brush leaves the text's
			// default color.
			System.Drawing.SolidBrush sb = brush as System.Drawing.SolidBrush;
			if (sb != null)
			{
				text.Color = EntityColor.CreateFrom(sb.Color);
			}
			entities_.Add(text);
		}

		public void DrawArc(System.Drawing.Pen pen,
			float x, float y, float width, float height,
			float startAngle, float sweepAngle)
		{
			// Negating turns GDI's clockwise degrees into counterclockwise radians. For startAngle
			// 90 and sweepAngle 90: start -π/2, sweep -π/2, end -π; the sweep is negative, so the
			// swap gives start -π, end -π/2.
			double arcStartAngle = -startAngle * System.Math.PI / 180;
			double arcSweepAngle = -sweepAngle * System.Math.PI / 180;
			double arcEndAngle = arcStartAngle + arcSweepAngle;
			if (arcSweepAngle < 0)
			{
				// DXF arc is always drawn counterclockwise, therefore flip the
				// start and end angle here for clockwise drawing.
				MathUtil.Swap(ref arcStartAngle, ref arcEndAngle);
			}

			double radiusX = 0.5 * width;
			// The center is the middle of the bounding rectangle, with Y negated: (x + width/2,
			// -(y + height/2)).
			Point3D center = new Point3D(
				x + radiusX, -y - height * 0.5,
				0);
			// Exact float equality decides between circle/arc and ellipse.
			if (width == height)
			{
				if (MathUtil.AreApproxEqual(System.Math.Abs(arcSweepAngle), 2 * System.Math.PI))
				{
					DxfCircle circle = new DxfCircle(center, radiusX);
					circle.Color = EntityColor.CreateFrom(pen.Color);
					entities_.Add(circle);
				}
				else
				{
					DxfArc arc = new DxfArc(center, radiusX, arcStartAngle, arcEndAngle);
					arc.Color = EntityColor.CreateFrom(pen.Color);
					entities_.Add(arc);
				}
			}
			else
			{
				// Create an ellipse instead.
				double scaleFactor;
				// radiusX and radiusY now hold full width and height and are halved for the major
				// axis. For width 40 and height 20, the scale is 0.5 and the major axis is (20, 0,
				// 0).
				double radiusY = System.Math.Abs(height);

				Vector3D majorAxis;
				double arcStartAngleForEllipse;
				double arcEndAngleForEllipse;
				radiusX = System.Math.Abs(width);
				if (radiusX > radiusY)
				{
					scaleFactor = radiusY / radiusX;
					majorAxis = new Vector3D(0.5 * radiusX, 0, 0);
					arcStartAngleForEllipse = arcStartAngle;
					arcEndAngleForEllipse = arcEndAngle;
				}
				else
				{
					scaleFactor = radiusX / radiusY;
					// With a vertical major axis, ellipse parameters start from the Y axis, so the
					// angles shift by -π/2; a full sweep keeps 0 to 2π.
					majorAxis = new Vector3D(0, 0.5 * radiusY, 0);
					if (MathUtil.AreApproxEqual(System.Math.Abs(arcSweepAngle), 2 * System.Math.PI))
					{
						arcStartAngleForEllipse = 0;
						arcEndAngleForEllipse = 2 * System.Math.PI;
					}
					else
					{
						arcStartAngleForEllipse = arcStartAngle - System.Math.PI * 0.5;
						arcEndAngleForEllipse = arcEndAngle - System.Math.PI * 0.5;
					}
				}

				DxfEllipse ellipse = new DxfEllipse(center, majorAxis, scaleFactor);
				ellipse.Color = EntityColor.CreateFrom(pen.Color);
				ellipse.StartParameter = arcStartAngleForEllipse;
				ellipse.EndParameter = arcEndAngleForEllipse;
				entities_.Add(ellipse);
			}
		}

		/// <summary>
		/// The null checks make repeated calls harmless.
		/// </summary>
		public void Dispose()
		{
			if (graphics_ != null)
			{
				graphics_.Dispose();
				graphics_ = null;
			}
			if (bitmap_ != null)
			{
				bitmap_.Dispose();
				bitmap_ = null;
			}
		}

		private DxfModel model_;
		private List<DxfEntity> entities_ = new List<DxfEntity>();
		private System.Drawing.Graphics graphics_;
		private System.Drawing.Bitmap bitmap_ = new System.Drawing.Bitmap(1, 1);
	}
}
