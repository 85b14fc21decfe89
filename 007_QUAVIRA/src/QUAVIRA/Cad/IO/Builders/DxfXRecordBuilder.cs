using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
	/// <summary>
	/// Builder for a <see cref="DxfXRecord"/> read from a DWG file: the values that refer to an
	/// object hold its handle until the whole file is read, and get the object then.
	/// </summary>
	internal class DxfXRecordBuilder : ObjectBuilder
	{
		private readonly List<KeyValuePair<int, ulong>> handles_ = new List<KeyValuePair<int, ulong>>();

		public DxfXRecordBuilder( DxfXRecord xrecord )
			: base( xrecord )
		{
		}

		/// <summary>
		/// The value at <paramref name="index"/> refers to the object of <paramref name="handle"/>.
		/// </summary>
		public void SetHandle( int index, ulong handle )
		{
			handles_.Add( new KeyValuePair<int, ulong>( index, handle ) );
		}

		public override void ResolveReferences( DxfReaderBase context )
		{
			base.ResolveReferences( context );
			DxfXRecord xrecord = (DxfXRecord)AsObject;
			foreach ( KeyValuePair<int, ulong> entry in handles_ )
			{
				if ( entry.Key < xrecord.Values.Count )
				{
					xrecord.Values[entry.Key].Value = context.FindObjectByHandle( entry.Value );
				}
			}
		}
	}
}
