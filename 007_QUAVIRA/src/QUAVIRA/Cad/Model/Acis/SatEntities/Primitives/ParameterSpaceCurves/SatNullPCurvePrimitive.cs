using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves
{
	/// <summary>
	/// Has no fields: only the tag appears in the file.
	/// </summary>
	public class SatNullPCurvePrimitive : ISatEntity, ITagged
	{
        public const string TagName = "null_pcurve";

		public string GetTag(int version)
		{
			return SatNullPCurvePrimitive.TagName;
		}

		void ISatEntity.ReadFrom(SatReader reader)
		{
			ReadFrom(reader);
		}

		void ISatEntity.WriteTo(SatWriter writer)
		{
			WriteTo(writer);
		}

		internal virtual void ReadFrom(SatReader reader)
		{
			// No other stuff omitted for nullpcurve.
		}

		internal virtual void WriteTo(SatWriter writer)
		{
			// No other stuff omitted for nullpcurve.
		}
	}
}
