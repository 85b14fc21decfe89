/*
 * Wraps another plot property owner and overrides only its color. GetEntityColor returns the color
 * fixed at construction, while alpha, line type, line weight and layer are forwarded to the
 * wrapped owner for the same draw context.
 */
using System.Drawing;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities {
	internal class FixedColorPropertyOwner: IPlotPropertyOwner {
		public FixedColorPropertyOwner(
			IPlotPropertyOwner basePlotPropertyOwner, EntityColor entityColor
		) {
			_basePlotPropertyOwner = basePlotPropertyOwner;
			_entityColor = entityColor;
		}

		/// <summary>
		/// Converts a drawing color through EntityColor.CreateFrom, then chains to the main
		/// constructor.
		/// </summary>
		public FixedColorPropertyOwner(
			IPlotPropertyOwner basePlotPropertyOwner, Color color
		) : this(basePlotPropertyOwner, EntityColor.CreateFrom(color)) {}

		/// <summary>
		/// The draw context is ignored, so the color stays the same in every context.
		/// </summary>
		public EntityColor GetEntityColor(DrawContext dc) {
			return _entityColor;
    }

		public byte GetAlpha(DrawContext dc) {
			return _basePlotPropertyOwner.GetAlpha(dc);
		}

		public DxfLineType GetLineType(DrawContext dc) {
			return _basePlotPropertyOwner.GetLineType(dc);
		}

		public short GetLineWeight(DrawContext dc) {
			return _basePlotPropertyOwner.GetLineWeight(dc);
		}

		public DxfLayer GetLayer(DrawContext dc) {
			return _basePlotPropertyOwner.GetLayer(dc);
		}

		private readonly IPlotPropertyOwner _basePlotPropertyOwner;
		private readonly EntityColor _entityColor;
	}
}
