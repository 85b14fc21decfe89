/*
 * Declares what a piece of laid-out text must offer: an offset, its owning style, bounds,
 * visibility, a split to a given width and height, lookup of a character's position, and chunk
 * collection under a transform.
 */
using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text
{
	internal interface ITextElement
	{
		Vector2D Offset { get; set; }
		TextStyle Parent { get; }
		Bounds2D GetBounds(LayoutContext context, TextLayoutState state);
		/// <summary>
		/// The position is passed by ref, so an implementation can change the caller's value.
		/// </summary>
		void Translate(LayoutContext context, ref Vector2D position, double width, double height);
		bool IsVisible { get; }
		ITextElement[] Split(LayoutContext context, double width, double height);
		Vector2D? FindCharPosition(LayoutContext context, char character);
		void CollectChunks(LayoutContext context, ICollection<TextChunk> chunks, Matrix4D transform);
	}
}
