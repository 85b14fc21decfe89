/*
 * Resolves an extended-data layer reference after reading. A non-zero layer handle is looked up as
 * a DxfLayer and stored in the reference's Value, while zero leaves it unchanged.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders {
	internal class LayerReferenceResolver : BuilderBase {
		private DxfExtendedData.LayerReference layerReference;

		private ulong layerHandle;

		public LayerReferenceResolver(DxfExtendedData.LayerReference layerReference, ulong layerHandle) {
			this.layerReference = layerReference;
			this.layerHandle = layerHandle;
		}

		public void ResolveReferences(DxfReaderBase reader) {
			if (layerHandle != 0L) {
				layerReference.Value = reader.GetHandledObject<DxfLayer>(layerHandle);
			}
		}
	}
}
