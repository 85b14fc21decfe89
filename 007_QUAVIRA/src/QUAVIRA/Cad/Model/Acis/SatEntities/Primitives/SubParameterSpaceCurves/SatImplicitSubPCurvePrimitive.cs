/*
 * Reads and writes one implicit sub-parameter-space curve record: an intersection-curve body
 * followed by a single toggle symbol. WriteData mirrors ReadData's order so a round trip
 * reproduces the record, and GetTag returns the newer tag regardless of version.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves {
	public class SatImplicitSubPCurvePrimitive : SatSubPCurvePrimitive {
		SatIntCurPrimitive intcurve = new SatIntCurPrimitive();
		ToggleOptions.ToggleOption10 cost;
		public const string TagName = "imp_par_cur";
		public const string OldTagName = "imppc";

		/// <summary>
		/// Gets the tag name of the SAT entity.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public override string GetTag(int version) {
			return TagName;
		}

		#region SAT restoring and saving

		internal override void ReadData(SatReaderBase aContext) {
			intcurve.ReadData(aContext);
			// A fresh toggle is built from the reader on each read, replacing any earlier value.
			this.cost = new ToggleOptions.ToggleOption10(aContext);
			return;
		}

		internal override void WriteData(SatWriterBase aContext) {
			intcurve.WriteData(aContext);
			aContext.WriteSymbol(cost);
			return;
		}

		#endregion
	}

}
