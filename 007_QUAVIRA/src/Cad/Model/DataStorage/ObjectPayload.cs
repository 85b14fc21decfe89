using System.IO;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.DataStorage
{
	/// <summary>
	/// The data of an entry of a data storage object table: held in one stream, or spread over
	/// pages for large objects.
	/// </summary>
	internal abstract class ObjectPayload
	{
		/// <summary>
		/// Reads the payload's header (or data) from the stream.
		/// </summary>
		public abstract void ReadHeader( DwgBinaryStream stream, uint recordSize );

		/// <summary>
		/// The payload's data as a stream, read through the serializer where it lies in pages.
		/// </summary>
		public abstract Stream ReadStream( DocumentData.DwgModelSerializer serializer );

		/// <summary>
		/// Writes the payload to the stream.
		/// </summary>
		public abstract void WriteData( DwgBinaryStream stream );
	}
}
