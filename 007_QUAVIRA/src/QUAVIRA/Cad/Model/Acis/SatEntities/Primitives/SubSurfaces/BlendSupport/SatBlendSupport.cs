/*
 * Reads and writes the support part of a blend record, picking the concrete subclass from a
 * leading tag. ReadBlendSupport looks the tag up in a static table that maps both the short and
 * long tag of each of the five subclasses to a factory, builds the instance, then lets the shared
 * Read fill it. WriteBlendSupport writes the subclass's tag and then the shared body. The five
 * subclasses add only their tags, so every field lives here and the body layout depends only on
 * the SAT version.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;
using QUAVIRA.Drawing;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BlendSupport {
	public abstract class SatBlendSupport : ISatEntity, ITagged {
		#region Fields

		/// <summary>
		/// Both old and new tags are registered, so records in either form resolve; Dictionary.Add
		/// would throw during type initialization if two tags were equal.
		/// </summary>
		static readonly Dictionary<string, BlendSupportCreator> creators;
		SatSurfacePrimitive acis_surface;
		SatCurvePrimitive curve;
		Point3D point;
		SatSpline2DPrimitive spline2d1 = new SatSpline2DPrimitive();
		SatSpline2DPrimitive spline2d2 = new SatSpline2DPrimitive();
		SatSpline2DPrimitive spline2d3 = new SatSpline2DPrimitive();
		int notused;
		#endregion

		static SatBlendSupport() {
			creators = new Dictionary<string, BlendSupportCreator>();
			creators.Add(SatCosCurve.OldTagName, () => new SatCosCurve());
			creators.Add(SatCurve.OldTagName, () => new SatCurve());
			creators.Add(SatSurfaceCurve.OldTagName, () => new SatSurfaceCurve());
			creators.Add(SatPointCurve.OldTagName, () => new SatPointCurve());
			creators.Add(SatZeroCurve.OldTagName, () => new SatZeroCurve());
			creators.Add(SatCosCurve.TagName, () => new SatCosCurve());
			creators.Add(SatCurve.TagName, () => new SatCurve());
			creators.Add(SatSurfaceCurve.TagName, () => new SatSurfaceCurve());
			creators.Add(SatPointCurve.TagName, () => new SatPointCurve());
			creators.Add(SatZeroCurve.TagName, () => new SatZeroCurve());
		}

		/// <summary>
		/// Gets the tag name of the SAT entity.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public abstract string GetTag(int version);

		internal static SatBlendSupport ReadBlendSupport(SatReaderBase aContext) {
			var tag = aContext.ReadIdentifier();
			BlendSupportCreator creator;
			// An unknown tag stops the read with SatFormatException, since the rest of the record
			// could not be parsed without knowing its type.
			if (!creators.TryGetValue(tag, out creator)) {
				throw new SatFormatException("Unexpected blend support type: " + tag);
			}
			var instance = creator();
			instance.Read(aContext);
			return instance;
		}

		internal static void WriteBlendSupport(SatWriterBase aContext, SatBlendSupport aBlendSupport) {
			// Every subclass returns its long tag, so a record read with a short tag is written
			// back with the long one.
			var tag = aBlendSupport.GetTag(aContext.Version);
			aContext.WriteIdentifier(tag);
			aBlendSupport.Write(aContext);
		}

		void ISatEntity.ReadFrom(SatReaderBase aContext) {
			Read(aContext);
		}

		void ISatEntity.WriteTo(SatWriterBase aContext) {
			Write(aContext);
		}

		internal virtual void Read(SatReaderBase aContext) {
			this.acis_surface = SatSurfacePrimitive.ReadSurface(aContext);
			curve = SatCurvePrimitive.ReadCurve(aContext);
			spline2d1.ReadData(aContext);
			point = aContext.ReadPoint();
			// Reset so a record from an older version, which lacks this int, does not keep a stale
			// value.
			notused = 0;
			// From AcisVersion212_0_Gate69 on, two more splines with an int between them follow;
			// Write uses the same test, so the version decides whether these appear.
			if (aContext.Version >= AcisFormat.AcisVersion212_0_Gate69) {
				spline2d2.ReadData(aContext);
				notused = aContext.ReadInt();
				spline2d3.ReadData(aContext);
			}
		}

		internal virtual void Write(SatWriterBase aContext) {
			SatSurfacePrimitive.WriteSurface(aContext, acis_surface);
			SatCurvePrimitive.WriteCurve(aContext, curve);
			spline2d1.WriteData(aContext);
			aContext.WritePosition(point);
			if (aContext.Version >= AcisFormat.AcisVersion212_0_Gate69) {
				spline2d2.WriteData(aContext);
				aContext.WriteInt(notused);
				spline2d3.WriteData(aContext);
			}
		}

		private delegate SatBlendSupport BlendSupportCreator();
	}
}
