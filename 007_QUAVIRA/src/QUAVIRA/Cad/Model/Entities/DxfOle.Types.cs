namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfOle
	{
		/// <summary>
		/// What of the OLE object is shown (the DVASPECT values of OLE).
		/// </summary>
		public enum Aspect
		{
			/// <summary>The object's content.</summary>
			Content = 1,
			/// <summary>A thumbnail of the object.</summary>
			Thumbnail = 2,
			/// <summary>The object's icon.</summary>
			Icon = 4,
			/// <summary>The object as printed.</summary>
			DocPrint = 8
		}

		/// <summary>
		/// How the OLE object is held.
		/// </summary>
		public enum Type
		{
			/// <summary>Linked to its file.</summary>
			Link = 1,
			/// <summary>Embedded in the drawing.</summary>
			Embedded = 2,
			/// <summary>A static picture.</summary>
			Static = 3
		}

		/// <summary>
		/// The quality the OLE object is plotted in.
		/// </summary>
		public enum QualityType
		{
			/// <summary>Monochrome (text).</summary>
			Monochrome = 0,
			/// <summary>Low quality graphics.</summary>
			LowGraphics = 1,
			/// <summary>High quality graphics (photographs).</summary>
			HighGraphics = 2
		}
	}
}
