namespace QUAVIRA.Cad.Model.Objects.Associations {
	/// <summary>
	/// Proxy flags and version checks for association objects.
	/// </summary>
	internal class ProxyVersionHelper {
		public const ProxyFlags DefaultProxyFlags = ProxyFlags.EraseAllowed | ProxyFlags.DisablesProxyWarningDialog;

		public ProxyVersionHelper() {
		}

		/// <summary>
		/// Returns 1 for legacy versions and 2 otherwise.
		/// </summary>
		public static int GetSubentVersionFlag(DxfVersion dxfVersion) {
			// AC1015 and all earlier versions count as legacy and get flag 1. IsLegacyVersion uses
			// the same boundary.
			if (dxfVersion <= DxfVersion.AC1015) {
				return 1;
			}
			return 2;
		}

		public static bool IsLegacyVersion(DxfVersion dxfVersion) {
			return dxfVersion <= DxfVersion.AC1015;
		}
	}
}
