/*
 * Reads and writes one sub-section of a skin surface record, whose layout grows with the SAT
 * version. Every version has the underlying curve. AcisVersion215_0_Gate71 adds a leading index
 * plus a surface, a spline and a toggle. From AcisVersion212_0_Gate69, a grad_type int chooses
 * between a flattened table of reference doubles and a set of scalar fields, followed by an
 * optional vector. Write follows the same tests in the same order, so the fields round-trip for a
 * given version.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport {
	public class SatSkinSubSection {
		#region fields

		private int surface_index;
		private SatSurfacePrimitive surface;
		private SatSpline2DPrimitive spline2d = new SatSpline2DPrimitive();
		private int grad_type;
		private double sense;
		private double bias;
		private double param_param_scale;
		private double param_param_range;
		private int nRefSurfaces;
		private int nRefordergrad;
		/// <summary>
		/// Flattened per reference surface: four doubles, then a pair of doubles for each of the
		/// nRefordergrad entries.
		/// </summary>
		private double[] reference;
		private ToggleOptions.ToggleOption01 skin_edge;
		private ToggleOptions.ToggleOption01 has_vector1;
		private Vector3D vector1;
		protected SatCurvePrimitive underlyingCurve;
		protected double intervalStart;
		protected double intervalLength;
		#endregion

		#region Restoring

		internal void Read(SatReaderBase aContext) {
			if (aContext.Version >= AcisFormat.AcisVersion215_0_Gate71) {
				surface_index = aContext.ReadInt();
			}
			underlyingCurve = SatCurvePrimitive.ReadCurve(aContext);
			// Records older than AcisVersion212_0_Gate69 stop after the curve, leaving the other
			// fields at their defaults.
			if (aContext.Version >= AcisFormat.AcisVersion212_0_Gate69) {
				if (aContext.Version >= AcisFormat.AcisVersion215_0_Gate71) {
					surface = SatSurfacePrimitive.ReadSurface(aContext);
					spline2d.ReadData(aContext);
					skin_edge = new ToggleOptions.ToggleOption01(aContext);
				}
				grad_type = aContext.ReadInt();
				// Only grad_type 212 or 213 carries the reference table; any other value takes the
				// scalar branch.
				if (grad_type == 212 || grad_type == 213) {
					nRefSurfaces = aContext.ReadInt();
					nRefordergrad = aContext.ReadInt();
					// Negative counts stop the read with SatFormatException before any array is
					// sized from them.
					if (nRefSurfaces < 0 || nRefordergrad < 0) {
						throw new SatFormatException("Unexpected skin reference count");
					}
					// Computed in long so the product cannot overflow int. For example, 2 surfaces
					// with nRefordergrad 3 give 2 * (4 + 6) = 20 doubles, and the loop below fills
					// exactly that many.
					var referenceLength = (long)nRefSurfaces * (4 + (2L * nRefordergrad));
					// Lengths above this bound are rejected as malformed before any allocation.
					if (referenceLength > 0x7FFFFFC7) {
						throw new SatFormatException("Unexpected skin reference count");
					}
					reference = new double[referenceLength];
					var index = 0;
					for (var i = 0; i < nRefSurfaces; i++) {
						for (var j = 0; j < 4; j++) {
							reference[index++] = aContext.ReadDouble();
						}
						for (var j = 0; j < nRefordergrad; j++) {
							reference[index++] = aContext.ReadDouble();
							reference[index++] = aContext.ReadDouble();
						}
					}
				} else {
					sense = aContext.ReadDouble();
					bias = aContext.ReadDouble();
					intervalStart = aContext.ReadDouble();
					intervalLength = aContext.ReadDouble();
					// The two extra doubles exist only from AcisVersion210_0_Gate68; below it they
					// keep their prior value, which is 0 on a new instance.
					if (aContext.Version >= AcisFormat.AcisVersion210_0_Gate68) {
						param_param_range = aContext.ReadDouble();
						param_param_scale = aContext.ReadDouble();
					}
				}
				has_vector1 = new ToggleOptions.ToggleOption01(aContext);
				// The vector is present only when the toggle is enabled, and Write tests the same
				// toggle.
				if (has_vector1.IsEnabled) {
					vector1 = aContext.ReadVector();
				}
			}
		}
		#endregion

		#region Saving

		internal void Write(SatWriterBase aContext) {
			if (aContext.Version >= AcisFormat.AcisVersion215_0_Gate71) {
				aContext.WriteInt(surface_index);
			}
			SatCurvePrimitive.WriteCurve(aContext, underlyingCurve);
			if (aContext.Version >= AcisFormat.AcisVersion212_0_Gate69) {
				if (aContext.Version >= AcisFormat.AcisVersion215_0_Gate71) {
					SatSurfacePrimitive.WriteSurface(aContext, surface);
					spline2d.WriteData(aContext);
					aContext.WriteSymbol(skin_edge);
				} else {
					// Between AcisVersion212_0_Gate69 and AcisVersion215_0_Gate71, only a line
					// break is written here, because Read takes no surface block for these
					// versions.
					aContext.WriteNewLine();
				}
				aContext.WriteInt(grad_type);
				if (grad_type == 212 || grad_type == 213) {
					aContext.WriteInt(nRefSurfaces);
					aContext.WriteInt(nRefordergrad);
					var index = 0;
					for (var i = 0; i < nRefSurfaces; i++) {
						for (var j = 0; j < 4; j++)
							aContext.WriteDouble(reference[index++]);
						for (var j = 0; j < nRefordergrad; j++) {
							aContext.WriteDouble(reference[index++]);
							aContext.WriteDouble(reference[index++]);
						}
					}
				} else {
					aContext.WriteDouble(sense);
					aContext.WriteDouble(bias);
					aContext.WriteDouble(intervalStart);
					aContext.WriteDouble(intervalLength);
					if (aContext.Version >= AcisFormat.AcisVersion210_0_Gate68) {
						aContext.WriteDouble(param_param_range);
						aContext.WriteDouble(param_param_scale);
					}
				}
				aContext.WriteSymbol(has_vector1);
				if (has_vector1.IsEnabled) {
					aContext.WriteVector(vector1);
				}
			}
		}
		#endregion

	}
}
