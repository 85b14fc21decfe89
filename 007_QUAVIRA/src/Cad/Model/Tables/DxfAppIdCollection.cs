using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Collections;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// ActiveKeyedDxfHandledObjectCollection for DxfAppId.
	/// </summary>
	public class DxfAppIdCollection : ActiveKeyedDxfHandledObjectCollection<string, DxfAppId>
   {
      /// <summary>
      /// Constructs a new DXF app ID collection with case insensitive keys.
      /// </summary>
      public DxfAppIdCollection() : base(new CaseInsensitiveStringComparer())
		{
		}

		/// <summary>
		/// Returns the key for the given appId.
		/// </summary>
		/// <param name="appId">The appId to return key for.</param>
		/// <returns>The app id name.</returns>
		protected override string GetKeyForItem(DxfAppId appId)
		{
			// The name is the key, so ID names differing only in case count as duplicates under
			// the comparer.
			return appId.Name;
		}
	}
}
