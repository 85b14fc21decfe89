/*
 * Reads and writes one explicit sub-parameter-space curve record as three parts in a fixed order:
 * a 2D spline, a double, and a surface. WriteData emits them in the same order ReadData consumes
 * them, so a round trip keeps each value in its place. GetTag returns the newer tag for every
 * version.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves {
	public class SatExplicitSubPCurvePrimitive : SatSubPCurvePrimitive {
		SatSpline2DPrimitive spline2d = new SatSpline2DPrimitive();
		double cput;
		SatSurfacePrimitive surface;
		public const string TagName = "exp_par_cur";
		public const string OldTagName = "exppc";

		/// <summary>
		/// Gets the tag name of the SAT entity.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public override string GetTag(int version) {
			return TagName;
		}

		#region SAT restoring and saving

		/// <summary>
		/// The spline object exists from construction, so ReadData fills it in place; the double
		/// and the surface are then assigned in stream order.
		/// </summary>
		internal override void ReadData(SatReaderBase aContext) {
			spline2d.ReadData(aContext);
			cput = aContext.ReadDouble();
			surface = SatSurfacePrimitive.ReadSurface(aContext);
			return;
		}

		internal override void WriteData(SatWriterBase aContext) {
			spline2d.WriteData(aContext);
			aContext.WriteDouble(cput);
			aContext.WriteNewLine();
			SatSurfacePrimitive.WriteSurface(aContext, surface);
			return;
		}

		#endregion
	}
}
