using System.IO;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The graphics a proxy object carries for the application that made it: kept as the bytes
	/// read from the file, and written back unchanged.
	/// </summary>
	public class ProxyGraphics
	{
		private byte[] data_ = new byte[0];

		/// <summary>
		/// Gets the bytes of the graphics.
		/// </summary>
		public byte[] Data
		{
			get { return data_; }
		}

		/// <summary>
		/// Reads the graphics from the stream, from its position to its end.
		/// </summary>
		internal ProxyGraphicsData ReadData( Stream stream, DxfReaderBase reader )
		{
			MemoryStream bytes = new MemoryStream();
			stream.CopyTo( bytes );
			data_ = bytes.ToArray();
			return new ProxyGraphicsData();
		}

		/// <summary>
		/// Writes the graphics to the stream.
		/// </summary>
		internal void WriteData( Stream stream, DxfModel model )
		{
			stream.Write( data_, 0, data_.Length );
		}

		/// <summary>
		/// Returns a copy with its own bytes.
		/// </summary>
		public object Clone( CloneContext cloneContext )
		{
			ProxyGraphics clone = new ProxyGraphics();
			clone.data_ = (byte[])data_.Clone();
			return clone;
		}

		/// <summary>
		/// What is left to do for the graphics once the whole file is read: the bytes are kept as
		/// they are, so no reference in them is resolved.
		/// </summary>
		internal class ProxyGraphicsData
		{
			internal void ResolveReferences( DxfReaderBase reader )
			{
			}
		}
	}
}
