/*
 * Links extended data to its application ID after reading. The reader stores the ID's name in
 * AppIdName, and ResolveReferences later looks that name up in the model's AppIds and passes the
 * match to the owning collection's SetAppId.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders {
	internal class AppIdReference : BuilderBase {
		private readonly DxfExtendedDataCollection extendedDataCollection;

		private readonly DxfExtendedData extendedData;

		private string appIdName;

		public DxfExtendedData ExtendedData {
			get {
				return extendedData;
			}
		}

		public string AppIdName {
			get {
				return appIdName;
			}
			set {
				appIdName = value;
			}
		}

		public AppIdReference(DxfExtendedDataCollection extendedDataCollection, DxfExtendedData extendedData) {
			this.extendedDataCollection = extendedDataCollection;
			this.extendedData = extendedData;
		}

		public void ResolveReferences(DxfReaderBase reader) {
			// An empty name, or one the model doesn't know, leaves the extended data's application
			// ID as it was.
			if (!string.IsNullOrEmpty(appIdName) && reader.Model.AppIds.TryGetValue(appIdName, out var appId)) {
				extendedDataCollection.SetAppId(extendedData, appId);
			}
		}
	}
}
