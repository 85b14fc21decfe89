/*
 * Reads and writes the geometry block of a body record, choosing one of four subclasses from a
 * leading string tag. The static table registers both the numeric-string old tag and the word tag
 * of each subclass. ReadBodyGeometry creates the instance and calls the virtual Read, whose
 * subclass overrides first run this base Read and then read their own fields. WriteBodyGeometry
 * writes the version-dependent tag and then Write, which is layered the same way.
 */
using System;
using System.Collections.Generic;
using QUAVIRA;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Base;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BodyGeometry {
	public class SatBodyGeometry : ISatEntity, ITagged {
		double tt;
		ToggleOptions.ToggleOption32 cc;
		Vector3D nn;
		ToggleOptions.ToggleOption31 curve_trans;
		ToggleOptions.ToggleOption32 surface_trans;
		static readonly Dictionary<string, BodyGeometryCreator> creators;

		static SatBodyGeometry() {
			creators = new Dictionary<string, BodyGeometryCreator>();
			creators.Add(SatBodyGeometryCircular.OldTagName, () => new SatBodyGeometryCircular());
			creators.Add(SatBodyGeometryCircular.TagName, () => new SatBodyGeometryCircular());
			creators.Add(SatBodyGeometryDegenerate.OldTagName, () => new SatBodyGeometryDegenerate());
			creators.Add(SatBodyGeometryDegenerate.TagName, () => new SatBodyGeometryDegenerate());
			creators.Add(SatBodyGeometryParametric.OldTagName, () => new SatBodyGeometryParametric());
			creators.Add(SatBodyGeometryParametric.TagName, () => new SatBodyGeometryParametric());
			creators.Add(SatBodyGeometryPlanar.OldTagName, () => new SatBodyGeometryPlanar());
			creators.Add(SatBodyGeometryPlanar.TagName, () => new SatBodyGeometryPlanar());
		}

		internal static SatBodyGeometry ReadBodyGeometry(SatReaderBase aContext) {
			var tag = aContext.ReadString();
			BodyGeometryCreator creator;
			if (!creators.TryGetValue(tag, out creator)) {
				throw new SatFormatException("Unexpected geometry type: " + tag);
			}
			var instance = creator();
			instance.Read(aContext);
			return instance;
		}

		internal static void WriteBodyGeometry(SatWriterBase aContext, SatBodyGeometry aBodyGeometry) {
			aContext.WriteString(aBodyGeometry.GetTag(aContext.Version));
			aBodyGeometry.Write(aContext);
		}

		/// <summary>
		/// Gets the tag name for this geometry for the specified SAT version.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public virtual string GetTag(int version) {
			// Only subclasses supply a tag, and WriteBodyGeometry calls this first, so a bare base
			// instance cannot be written.
			throw new SatFormatException("Developer error, should be overridden.");
		}

		void ISatEntity.ReadFrom(SatReaderBase aContext) {
			Read(aContext);
		}

		void ISatEntity.WriteTo(SatWriterBase aContext) {
			Write(aContext);
		}

		internal virtual void Read(SatReaderBase aContext) {
			tt = 0;
			// AcisVersion1_5_Gate09 records hold only one double here. The test is an exact match,
			// so only that version takes the short form. The base returns early, but the subclass
			// override still goes on to read its own fields.
			if (aContext.Version == AcisFormat.AcisVersion1_5_Gate09) {
				tt = aContext.ReadDouble();
				return;
			}
			curve_trans = new ToggleOptions.ToggleOption31(aContext);
			nn = aContext.ReadVector();
			surface_trans = new ToggleOptions.ToggleOption32(aContext);
			cc = new ToggleOptions.ToggleOption32(aContext);
			tt = aContext.ReadDouble();
		}

		/// <summary>
		/// Must keep the same field order and version test as Read so that a written block reads
		/// back.
		/// </summary>
		internal virtual void Write(SatWriterBase aContext) {
			if (aContext.Version == AcisFormat.AcisVersion1_5_Gate09) {
				aContext.WriteDouble(tt);
				return;
			}
			aContext.WriteSymbol(curve_trans);
			aContext.WriteVector(nn);
			aContext.WriteSymbol(surface_trans);
			aContext.WriteSymbol(cc);
			aContext.WriteDouble(tt);
		}

		private delegate SatBodyGeometry BodyGeometryCreator();
	}
}
