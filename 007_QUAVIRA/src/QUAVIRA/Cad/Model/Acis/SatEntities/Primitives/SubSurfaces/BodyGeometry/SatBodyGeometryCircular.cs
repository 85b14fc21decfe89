/*
 * Holds the circular variant of body geometry: after the shared base fields come a center curve
 * and then a version-dependent layout. AcisVersion1_6_Gate78 has its own short form, other
 * versions before AcisVersion2_0_Gate80 store a single int, and later versions store a
 * surface-type keyword whose value selects extra fields. Read and Write branch in the same order
 * on the same tests, so each field written is one the reader expects.
 */
using System;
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
	public class SatBodyGeometryCircular : SatBodyGeometry {
		public const string OldTagName = "2";
		public const string TagName = "circle";
		#region fields

		private SatCurvePrimitive center;
		private int flag1;
		private int flag2;
		private int sign;
		private SurfaceType surface_type;
		private Point3D point1;
		private ToggleOptions.ToggleOption03 curve_index;
		private double u_offset;
		private Vector3D vector1;
		private Vector3D vector2;
		private double param_range;
		private double param_scale;
		private ToggleOptions.ToggleOption03 surface_index;
		private SatSpline2DPrimitive spline2d = new SatSpline2DPrimitive();
		#endregion

		#region Construction

		/// <summary>
		/// The keywords are in enum order. ReadEnum's result is cast straight to SurfaceType and
		/// written back by index, so this order must match the enum values 0 to 3.
		/// </summary>
		public static readonly string[] SurfaceTypeEnumValues = new string[] {
			"cylinder", "torus", "pipe", "given_twist"
		};

		public enum SurfaceType {
			Cylinder = 0,
			Torus = 1,
			Pipe = 2,
			GivenTwist = 3
		}
		#endregion//Construction

		#region Overrides
		/// <summary>
		/// Gets the tag name of the SAT geometry.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public override string GetTag(int version) {
			// Versions from AcisVersion2_0_Gate80 get the word tag; earlier ones get the
			// numeric-string tag, so an older file writes "2".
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
			center = SatCurvePrimitive.ReadCurve(aContext);
			// This is an exact-match test: only this one version uses the flag form, and it
			// returns before the shared tail.
			if (aContext.Version == AcisFormat.AcisVersion1_6_Gate78) {
				flag1 = aContext.ReadInt();
				// A zero flag means no point is stored, so point1 falls back to Point3D.Zero, and
				// Write skips the point in the same case.
				if (flag1 != 0) {
					point1 = aContext.ReadPoint();
				} else {
					point1 = Point3D.Zero;
				}
				param_range = aContext.ReadDouble();
				param_scale = aContext.ReadDouble();
				flag2 = aContext.ReadInt();
				return;
			}
			// Any other version older than AcisVersion2_0_Gate80 reads one int here instead of a
			// keyword.
			if (AcisFormat.AcisVersion2_0_Gate80 > aContext.Version) {
				sign = aContext.ReadInt();
			} else {
				surface_type = (SurfaceType)aContext.ReadEnum(SurfaceTypeEnumValues);
				// The default branch is reached only if the cast value falls outside 0 to 3.
				switch (surface_type) {
					case SurfaceType.Cylinder:
						break;
					case SurfaceType.Torus:
						point1 = aContext.ReadPoint();
						break;
					case SurfaceType.Pipe:
						spline2d.ReadData(aContext);
						curve_index = new ToggleOptions.ToggleOption03(aContext);
						u_offset = aContext.ReadDouble();
						break;
					case SurfaceType.GivenTwist:
						vector1 = aContext.ReadVector();
						vector2 = aContext.ReadVector();
						break;
					default:
						throw new SatFormatException("Unexpected surface_types value");
				}
			}
			// This shared tail is read for every version except AcisVersion1_6_Gate78.
			param_range = aContext.ReadDouble();
			param_scale = aContext.ReadDouble();
			surface_index = new ToggleOptions.ToggleOption03(aContext);
		}
		#endregion//Restoring

		#region Writing
		internal override void Write(SatWriterBase aContext) {
			base.Write(aContext);
			SatCurvePrimitive.WriteCurve(aContext, center);
			if (aContext.Version == AcisFormat.AcisVersion1_6_Gate78) {
				aContext.WriteInt(flag1);
				if (flag1 != 0) {
					aContext.WritePosition(point1);
				}
				aContext.WriteDouble(param_range);
				aContext.WriteDouble(param_scale);
				aContext.WriteInt(flag2);
				return;
			}
			if (AcisFormat.AcisVersion2_0_Gate80 > aContext.Version) {
				aContext.WriteInt(sign);
			} else {
				// Written as the keyword at the enum's index, mirroring ReadEnum.
				aContext.WriteIdentifier(SurfaceTypeEnumValues, (int)surface_type);
				switch (surface_type) {
					case SurfaceType.Cylinder:
						break;
					case SurfaceType.Torus:
						aContext.WritePosition(point1);
						break;
					case SurfaceType.Pipe:
						spline2d.WriteData(aContext);
						aContext.WriteSymbol(curve_index);
						aContext.WriteDouble(u_offset);
						break;
					case SurfaceType.GivenTwist:
						aContext.WriteVector(vector1);
						aContext.WriteVector(vector2);
						break;
					default:
						throw new SatFormatException("Unexpected surface_types value");
				}
			}
			aContext.WriteDouble(param_range);
			aContext.WriteDouble(param_scale);
			aContext.WriteSymbol(surface_index);
		}
		#endregion//Writing
	}
}
