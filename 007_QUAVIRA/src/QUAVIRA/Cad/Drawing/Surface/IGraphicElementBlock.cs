using System.Collections.Generic;

namespace QUAVIRA.Cad.Drawing.Surface
{
	/// <summary>
	/// The graphic elements drawn for the block of a block reference.
	/// </summary>
	public interface IGraphicElementBlock
	{
		/// <summary>
		/// The elements drawn within the block.
		/// </summary>
		IList<GraphicElement1Node> Elements { get; }
	}
}
