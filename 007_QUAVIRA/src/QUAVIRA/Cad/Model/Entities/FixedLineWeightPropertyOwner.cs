/*
 * Wraps another plot property owner and pins only the line weight to a value given at
 * construction. Color, alpha, line type and layer still come from the wrapped owner for each draw
 * context.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities {
	internal class FixedLineWeightPropertyOwner: IPlotPropertyOwner {
		public FixedLineWeightPropertyOwner(
			IPlotPropertyOwner basePlotPropertyOwner, short lineWeight
		) {
			_basePlotPropertyOwner = basePlotPropertyOwner;
			_lineWeight = lineWeight;
    }

		public EntityColor GetEntityColor(DrawContext dc) {
			return _basePlotPropertyOwner.GetEntityColor(dc);
    }

		public byte GetAlpha(DrawContext dc) {
			return _basePlotPropertyOwner.GetAlpha(dc);
		}

		public DxfLineType GetLineType(DrawContext dc) {
			return _basePlotPropertyOwner.GetLineType(dc);
		}

		/// <summary>
		/// Returns the stored weight without consulting the context or the wrapped owner.
		/// </summary>
		public short GetLineWeight(DrawContext dc) {
			return _lineWeight;
		}

		public DxfLayer GetLayer(DrawContext dc) {
			return _basePlotPropertyOwner.GetLayer(dc);
		}

		private readonly IPlotPropertyOwner _basePlotPropertyOwner;
		private readonly short _lineWeight;
	}
}
