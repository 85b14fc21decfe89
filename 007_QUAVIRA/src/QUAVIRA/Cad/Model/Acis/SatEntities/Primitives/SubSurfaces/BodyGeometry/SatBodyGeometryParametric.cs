/*
 * Holds the parametric variant of body geometry: after the shared base fields come a surface, a 2D
 * spline, a toggle and a double, in that order for every version. Only the tag depends on the
 * version: the word form from AcisVersion2_0_Gate80 and the numeric-string form before it.
 */
using QUAVIRA;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BodyGeometry {
	public class SatBodyGeometryParametric : SatBodyGeometry {
		public const string OldTagName = "0";
		public const string TagName = "pcurve";
		#region fields
		private ToggleOptions.ToggleOption03 spline_index;
		private double param_scale;
		private SatSurfacePrimitive surface;
		/// <summary>
		/// Created with the instance and never reassigned, so ReadData fills it in place and it is
		/// not null when Write runs.
		/// </summary>
		private SatSpline2DPrimitive spline2d = new SatSpline2DPrimitive();
		#endregion

		#region Overrides
		/// <summary>
		/// Gets the tag name of the SAT geometry.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public override string GetTag(int version) {
			if (version >= AcisFormat.AcisVersion2_0_Gate80) {
				return TagName;
			} else {
				return OldTagName;
			}
		}
		#endregion//Overrides

		#region Restoring

		internal override void Read(SatReaderBase aContext) {
			base.Read(aContext);
			surface = SatSurfacePrimitive.ReadSurface(aContext);
			this.spline2d.ReadData(aContext);
			spline_index = new ToggleOptions.ToggleOption03(aContext);
			param_scale = aContext.ReadDouble();
		}
		#endregion//Restoring

		#region Writing
		internal override void Write(SatWriterBase aContext) {
			base.Write(aContext);
			SatSurfacePrimitive.WriteSurface(aContext, surface);
			this.spline2d.WriteData(aContext);
			aContext.WriteSymbol(spline_index);
			aContext.WriteDouble(param_scale);
		}
		#endregion//Writing
	}
}
