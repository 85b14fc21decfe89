using System;
using System.Collections;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The extended data of a handled object, one <see cref="DxfExtendedData"/> per registered
	/// application, in the order they were added.
	/// </summary>
	public class DxfExtendedDataCollection : IEnumerable<DxfExtendedData>
	{
		private readonly List<DxfExtendedData> items_ = new List<DxfExtendedData>();

		/// <summary>
		/// Gets the number of applications with data.
		/// </summary>
		public int Count
		{
			get { return items_.Count; }
		}

		/// <summary>
		/// Adds the data; data of the same application that is already there is replaced.
		/// </summary>
		public void Add( DxfExtendedData extendedData )
		{
			if ( extendedData.AppId != null )
			{
				Remove( extendedData.AppId );
			}
			items_.Add( extendedData );
		}

		/// <summary>
		/// Removes the data of the application; false when there is none.
		/// </summary>
		public bool Remove( DxfAppId appId )
		{
			int index = IndexOf( appId );
			if ( index < 0 )
			{
				return false;
			}
			items_.RemoveAt( index );
			return true;
		}

		/// <summary>
		/// Gets the data of the application.
		/// </summary>
		public bool TryGetValue( DxfAppId appId, out DxfExtendedData extendedData )
		{
			int index = IndexOf( appId );
			extendedData = index < 0 ? null : items_[index];
			return index >= 0;
		}

		/// <summary>
		/// Gets the data of the application registered in <paramref name="model"/> under the name.
		/// </summary>
		public bool TryGetValue( DxfModel model, string appName, out DxfExtendedData extendedData )
		{
			DxfAppId appId;
			if ( model != null && model.AppIds.TryGetValue( appName, out appId ) )
			{
				return TryGetValue( appId, out extendedData );
			}
			extendedData = null;
			return false;
		}

		/// <summary>
		/// Sets the application of data held here (read before its application was known); other
		/// data of that application is dropped.
		/// </summary>
		internal void SetAppId( DxfExtendedData extendedData, DxfAppId appId )
		{
			int index = IndexOf( appId );
			if ( index >= 0 && items_[index] != extendedData )
			{
				items_.RemoveAt( index );
			}
			extendedData.AppId = appId;
			if ( !items_.Contains( extendedData ) )
			{
				items_.Add( extendedData );
			}
		}

		/// <summary>
		/// Returns a deep copy, the applications resolved in the target model.
		/// </summary>
		public object Clone( CloneContext cloneContext )
		{
			DxfExtendedDataCollection clone = new DxfExtendedDataCollection();
			foreach ( DxfExtendedData extendedData in items_ )
			{
				clone.items_.Add( extendedData.Clone( cloneContext ) );
			}
			return clone;
		}

		/// <summary>
		/// Enumerates the data.
		/// </summary>
		public IEnumerator<DxfExtendedData> GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		private int IndexOf( DxfAppId appId )
		{
			if ( appId == null )
			{
				return -1;
			}
			return items_.FindIndex( item => item.AppId == appId );
		}
	}
}
