using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders {
	/// <summary>
	/// Sets the value of an XRecord value to the object with the given handle,
	/// or to 0 when no handle is set.
	/// </summary>
	internal class XRecordHandleBinder : BuilderBase {
		private DxfXRecordValue _dxfXRecordValue;
		/// <summary>
		/// A value of 0 means no handle is set; ResolveReferences checks this before any lookup.
		/// </summary>
		private ulong _handle;

		public ulong Handle {
			get { return _handle; }
			set { _handle = value; }
		}

		public XRecordHandleBinder(DxfXRecordValue dxfXRecordValue) {
			_dxfXRecordValue = dxfXRecordValue;
		}

		/// <summary>
		/// With no handle the value becomes 0 and no object lookup happens.
		/// </summary>
		public void ResolveReferences(DxfReaderBase reader) {
			if (_handle != 0) {
				_dxfXRecordValue.Value = reader.FindObjectByHandle(_handle);
			} else {
				_dxfXRecordValue.Value = 0;
			}
		}
	}
}
