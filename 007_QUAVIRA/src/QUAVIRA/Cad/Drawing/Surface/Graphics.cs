using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Drawing.Surface
{
	/// <summary>
	/// The surface graphics of a model: per entity, the graphic elements it drew, within the
	/// block (reference) it was drawn in.
	/// </summary>
	public class Graphics
	{
		/// <summary>
		/// Adds <paramref name="element"/>, drawn by <paramref name="entity"/> within
		/// <paramref name="block"/> (null at the top level).
		/// </summary>
		public void AddNewGraphicElement( DxfEntity entity, IGraphicElementBlock block, GraphicElement1Node element )
		{
			IList<GraphicElement1Node> elements = block != null ? block.Elements : elements_;
			elements.Add( element );
		}

		/// <summary>
		/// The elements drawn at the top level.
		/// </summary>
		public IList<GraphicElement1Node> Elements
		{
			get { return elements_; }
		}

		private readonly List<GraphicElement1Node> elements_ = new List<GraphicElement1Node>();
	}
}
