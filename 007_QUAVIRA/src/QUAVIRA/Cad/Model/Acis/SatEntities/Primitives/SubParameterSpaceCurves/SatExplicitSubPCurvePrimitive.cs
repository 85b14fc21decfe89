using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves {
	/// <summary>
	/// Explicit parameter-space sub-curve. The spline comes first, then a double, then the surface.
	/// On write, a line break separates the double from the surface.
	/// </summary>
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

		internal override void ReadData(SatReader aContext) {
			spline2d.RestoreSubSection(aContext);
			cput = aContext.ReadDouble();
			surface = SatSurfacePrimitive.restore(aContext);
			return;
		}

		internal override void WriteData(SatWriter aContext) {
			spline2d.SaveSubSection(aContext);
			aContext.WriteDouble(cput);
			aContext.WriteNewLine();
			SatSurfacePrimitive.write(aContext, surface);
			return;
		}

		#endregion
	}
}
