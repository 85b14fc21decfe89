/*
 * Marker pcurve with tag "null_pcurve" that carries no data, so reading and writing it consume and
 * emit nothing beyond its tag.
 */
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves
{
	public class SatNullPCurvePrimitive : ISatEntity, ITagged
	{
        public const string TagName = "null_pcurve";

		public string GetTag(int version)
		{
			return SatNullPCurvePrimitive.TagName;
		}

		void ISatEntity.ReadFrom(SatReaderBase reader)
		{
			ReadFrom(reader);
		}

		void ISatEntity.WriteTo(SatWriterBase writer)
		{
			WriteTo(writer);
		}

		internal virtual void ReadFrom(SatReaderBase reader)
		{
			// No other stuff omitted for nullpcurve.
		}

		internal virtual void WriteTo(SatWriterBase writer)
		{
			// No other stuff omitted for nullpcurve.
		}
	}
}
