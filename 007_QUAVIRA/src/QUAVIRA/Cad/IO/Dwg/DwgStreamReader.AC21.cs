using System.IO;

using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Reader to read numbers, texts, ... from DWG streams where a flag bit marks default values.
	/// </summary>
	internal class DwgFlaggedValueReader : DwgValueReader
	{

        #region Construction

        public DwgFlaggedValueReader(DwgReader reader, Stream stream)
			: base(reader, stream)
		{
		}

		#endregion

		#region Overrides of DwgValueReader

		/// <summary>
		/// Read thickness where the first bit specifies
		/// whether it's default.
		/// </summary>
		public override double ReadThickness()
		{
			// A set bit means no double follows in the stream, so the thickness is zero.
			if (ReadBit()) // Default.
				return 0.0;
			else
				return base.ReadThickness();
		}

		/// <summary>
		/// Read normal where the first bit specifies
		/// whether the default is to be applied.
		/// </summary>
		public override Vector3D ReadNormal()
		{
			// A set bit means no vector follows in the stream and the Z axis is used, otherwise
			// the base reader reads three doubles.
			if (ReadBit())
			{
				// Default result.
				return Vector3D.ZAxis;
			}
			return base.ReadNormal();
		} 

		#endregion
	}
}
