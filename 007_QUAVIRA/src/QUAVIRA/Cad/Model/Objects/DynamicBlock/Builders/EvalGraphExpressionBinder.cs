/*
 * Builder for an eval graph expression that keeps its data value's handle in an
 * XRecordHandleBinder and resolves it after reading.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders {
	/// <summary>
	/// Builds an eval graph expression.
	/// </summary>
	internal class EvalGraphExpressionBinder : ObjectBuilder {
		private XRecordHandleBinder _dataValueWriter;

		public ulong Handle {
			get { return _dataValueWriter.Handle; }
			// Setting this throws if Binder has been set to null.
			set { _dataValueWriter.Handle = value; }
		}

		public XRecordHandleBinder Binder {
			get { return _dataValueWriter; }
			set { _dataValueWriter = value; }
		}

		public EvalGraphExpressionBinder(DxfEvalGraphExpression expr)
				: base(expr) {
			_dataValueWriter = new XRecordHandleBinder(expr.DataValue);
		}

		public override void ResolveReferences(DxfReaderBase reader) {
			base.ResolveReferences(reader);
			DxfEvalGraphExpression evalGraphExpression = (DxfEvalGraphExpression)HandledObject;
			// A handle of 0 leaves DataValue untouched, while a lookup that yields null removes
			// the whole DataValue rather than keeping an empty one.
			if (_dataValueWriter != null && _dataValueWriter.Handle != 0) {
				evalGraphExpression.DataValue.Value = reader.FindObjectByHandle(_dataValueWriter.Handle);
				if (evalGraphExpression.DataValue.Value == null) {
					evalGraphExpression.DataValue = null;
				}
			}
		}
	}
}
