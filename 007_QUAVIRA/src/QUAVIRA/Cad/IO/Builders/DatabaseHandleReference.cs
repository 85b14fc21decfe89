/*
 * Holds an extended-data database-handle value until reading ends, then ResolveReferences sets its
 * Value to the object the reader finds under TargetHandle; a TargetHandle of zero leaves Value
 * untouched.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Builders {
	internal class DatabaseHandleReference : BuilderBase {
		private DxfExtendedData.DatabaseHandle databaseHandle;

		private ulong targetHandle;

		public ulong TargetHandle {
			get {
				return targetHandle;
			}
			set {
				targetHandle = value;
			}
		}

		public DatabaseHandleReference(DxfExtendedData.DatabaseHandle databaseHandle) {
			this.databaseHandle = databaseHandle;
		}

		public void ResolveReferences(DxfReaderBase reader) {
			if (targetHandle != 0L) {
				databaseHandle.Value = reader.FindObjectByHandle(targetHandle);
			}
		}
	}
}
