/*
 * Reads and writes a tapered spline sub-surface in a .sat file: first a surface, then a base
 * curve, then a block whose layout depends on the file version. ReadContent and WriteContent walk
 * the same version checks in the same order, so a field added to one must go at the same position
 * in the other. From version 5.0 Gate48 on, the block holds a 2D spline and an angle, and the base
 * class handles the rest; older files store the intervals, open state and discontinuity lists
 * here.
 */
using System;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Represents a tapered spline surface.
	/// </summary>
	public abstract class SatBaseTaperSplineSurfacePrimitive : SatSubSurfacePrimitive
	{
		private SatCurvePrimitive baseCurve;
		private SatSurfacePrimitive surface;
		///<summary>Tag name for this type of entity.</summary>
		public const string OldTagName = "tapersur";
		private SatSpline2DPrimitive pcurve;
		protected Vector3D direction;
		protected double sinValue;
		protected double cosValue;
		private double angle;

		internal override void ReadContent(SatReaderBase reader)
		{
			surface = SatSurfacePrimitive.ReadSurface(reader);
			baseCurve = SatCurvePrimitive.ReadCurve(reader);
			// Direction, sine and cosine exist only in files older than 3.0 Gate38; for newer
			// files these fields keep whatever values they already held.
			if (reader.Version < AcisFormat.AcisVersion3_0_Gate38)
			{
				direction = reader.ReadVector();
				sinValue = reader.ReadDouble();
				cosValue = reader.ReadDouble();
			}
			if (reader.Version < AcisFormat.AcisVersion5_0_Gate48)
			{
				intervalInUDirection = new BasicSatInterval(reader);
				intervalInVDirection = new BasicSatInterval(reader);
				surfaceOpenStateInUDirection = reader.ReadInt();
				// This check sits inside the pre-5.0 branch, so the two discontinuity lists appear
				// only for versions from 3.0 Gate36 up to, but not including, 5.0 Gate48.
				if (reader.Version >= AcisFormat.AcisVersion3_0_Gate36)
				{
					discontinuityInfoU = new SatDiscontinuity(reader);
					discontinuityInfoV = new SatDiscontinuity(reader);
				}
			}
			else
			{
				pcurve = new SatSpline2DPrimitive();
				pcurve.ReadFields(reader);
				angle = reader.ReadDouble();
				// The base class reads its own content only in this newer layout; the older branch
				// above sets the inherited fields itself.
				base.ReadContent(reader);
			}
		}

		internal override void WriteContent(SatWriterBase writer)
		{
			SatSurfacePrimitive.WriteSurface(writer, surface);
			SatCurvePrimitive.WriteCurve(writer, baseCurve);
			if (writer.Version < AcisFormat.AcisVersion3_0_Gate38)
			{
				writer.WriteVector(direction);
				writer.WriteDouble(sinValue);
				writer.WriteDouble(cosValue);
			}
			if (writer.Version < AcisFormat.AcisVersion5_0_Gate48)
			{
				intervalInUDirection.WriteInterval(writer);
				intervalInVDirection.WriteInterval(writer);
				writer.WriteInt(surfaceOpenStateInUDirection);
				if (writer.Version >= AcisFormat.AcisVersion3_0_Gate36)
				{
					discontinuityInfoU.WriteValues(writer);
					discontinuityInfoV.WriteValues(writer);
				}
			}
			else
			{
				pcurve.WriteFields(writer);
				writer.WriteDouble(angle);
				base.WriteContent(writer);
			}
		}

		internal override int ReadSpecialIndex(SatReaderBase reader)
		{
			// The reader argument is not consulted; every call returns the same constant.
			return 20900;
		}
	}
}
