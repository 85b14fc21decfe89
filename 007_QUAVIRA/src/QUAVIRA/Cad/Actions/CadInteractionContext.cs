using System;
using QUAVIRA.Actions;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Actions
{
	/// <summary>
	/// CadInteractionContext derives from <see cref="InteractionContext"/> and provides an
	/// application specific interaction setting, default non-diagonal lines.
	/// </summary>
	public class CadInteractionContext : InteractionContext
	{
		public CadInteractionContext(Math.Geometry.Rectangle2D canvasRectangle, Math.Matrix4D projectionTransform, bool projectionFlipsOrientation, ArgbColor backgroundColor) : base(canvasRectangle, projectionTransform, projectionFlipsOrientation, backgroundColor)
		{
		}

		/// <summary>
		/// False unless set, since the field has no initializer. This class only stores the value
		/// and never reads it.
		/// </summary>
		public bool DefaultNonDiagonalLines
		{
			get { return _defaultNonDiagonalLines; }
			set { _defaultNonDiagonalLines = value; }
		}

		private bool _defaultNonDiagonalLines;
	}
}
