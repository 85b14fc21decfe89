/*
 * Reads and writes a torus surface: centre, axis, major and minor radius, then for version 1.3
 * Gate04 and later an x axis and a sense toggle, followed by the base surface parameters. The x
 * axis must be at least 1e-10 long, and this is checked on both read and write.
 */
using System;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces
{
	/// <summary>
	/// Represents an ACIS torus surface.
	/// </summary>
	public class SatTorusPrimitive : SatSurfacePrimitive
	{
		///<summary>Tag name for this type of entity.</summary>
		public const string TagName = "torus";

		/// <summary>
		/// The version argument is ignored; the tag is the same for every version.
		/// </summary>
		public override string GetTag(int version)
		{
			return TagName;
		}

		private Vector3D axis;
		private Vector3D xAxis;
		private Point3D centre;
		private double majorRadius;
		private double minorRadius;
		private ToggleOptions.ToggleOption08 sense;

		internal override void ReadParameters(SatReaderBase reader)
		{
			centre = reader.ReadPoint();
			axis = reader.ReadVector();
			majorRadius = reader.ReadDouble();
			minorRadius = reader.ReadDouble();
			if (reader.Version >= AcisFormat.AcisVersion1_3_Gate04)
			{
				xAxis = reader.ReadVector();
				sense = new ToggleOptions.ToggleOption08(reader);
				// The length check runs after the sense has been read, so the whole newer-version
				// block is consumed before a zero-length axis throws.
				if (xAxis.GetLength() < 1e-10)
					throw new SatFormatException("Zero length xAxis: " + xAxis.GetLength());
			}
			base.ReadParameters(reader);
		}

		internal override void WriteParameters(SatWriterBase writer)
		{
			writer.WritePosition(centre);
			writer.WriteVector(axis);
			writer.WriteDouble(majorRadius);
			writer.WriteDouble(minorRadius);
			if (writer.Version >= AcisFormat.AcisVersion1_3_Gate04)
			{
				writer.WriteVector(xAxis);
				writer.WriteSymbol(sense);
				// The check runs after the vector and sense have been written, so a throw here
				// leaves that output already emitted.
				if (xAxis.GetLength() < 1e-10)
					throw new SatFormatException("Zero length xAxis: " + xAxis.GetLength());
			}			

			base.WriteParameters(writer);
		}
	}
}
