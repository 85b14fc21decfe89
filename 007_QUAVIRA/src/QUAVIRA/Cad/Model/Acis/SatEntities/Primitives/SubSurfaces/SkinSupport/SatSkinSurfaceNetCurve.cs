/*
 * Reads and writes a net-curve variant of a skin base curve: five leading doubles, then the base
 * body, then a vector and version-gated parts. Before AcisVersion212_0_Gate69, an inherited
 * underlying surface follows the vector. A law definition is appended from AcisVersion4_0_Gate42,
 * and a parameter curve from AcisVersion6_0_Gate57. Reading goes through ReadBody while writing
 * overrides Write, and both call the base between the doubles and the vector.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport {
	public class SatSkinSurfaceNetCurve : SatSkinBaseCurve {
		#region fields
		private double cos;
		private double param1;
		private double param2;
		private double param3;
		private double param4;
		private SatLawDefinition law = new SatLawDefinition();
		private Vector3D vector;
		private double cur_param;
		private ISatEntity subpcurve;
		#endregion

		#region Restoring
		internal override void ReadBody(SatReaderBase aContext) {
			param1 = aContext.ReadDouble();
			param2 = aContext.ReadDouble();
			param3 = aContext.ReadDouble();
			param4 = aContext.ReadDouble();
			cos = aContext.ReadDouble();
			// The base body sits between the five doubles and the vector, so it must be read at
			// exactly this point.
			base.ReadBody(aContext);
			this.vector = aContext.ReadVector();
			if (aContext.Version < AcisFormat.AcisVersion212_0_Gate69) {
				underlyingSurface = SatSurfacePrimitive.ReadSurface(aContext);
			}
			cur_param = aContext.ReadDouble();
			if (aContext.Version >= AcisFormat.AcisVersion4_0_Gate42) {
				law.ReadFrom(aContext);
			}
			if (aContext.Version >= AcisFormat.AcisVersion6_0_Gate57) {
				subpcurve = SatPCurvePrimitive.ReadParameterCurve(aContext);
			}
		}
		#endregion

		#region Saving
		internal override void Write(SatWriterBase aContext) {
			aContext.WriteDouble(param1);
			aContext.WriteDouble(param2);
			aContext.WriteDouble(param3);
			aContext.WriteDouble(param4);
			aContext.WriteDouble(cos);
			aContext.WriteNewLine();
			base.Write(aContext);
			aContext.WriteNewLine();
			aContext.WriteVector(vector);
			if (aContext.Version < AcisFormat.AcisVersion212_0_Gate69) {
				SatSurfacePrimitive.WriteSurface(aContext, underlyingSurface);
			}
			aContext.WriteDouble(cur_param);
			if (aContext.Version >= AcisFormat.AcisVersion4_0_Gate42) {
				law.WriteTo(aContext);
			}
			if (aContext.Version >= AcisFormat.AcisVersion6_0_Gate57) {
				// The stored object is passed both as ISatEntity and cast to ITagged, so whatever
				// ReadParameterCurve returned must implement both.
				SatPCurvePrimitive.WriteParameterCurve(aContext, subpcurve, (ITagged)subpcurve);
			}
		}
		#endregion

	}
}
