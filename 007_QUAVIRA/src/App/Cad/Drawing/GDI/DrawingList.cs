/*
 * Holds an ordered linked list of drawables and forwards each render, bounds and transform call to
 * them in list order. The whole list can be replaced through the property, and a null list makes
 * every call do nothing.
 */
using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class DrawingList : ICadDrawable
{
    private LinkedList<ICadDrawable> items;

    public LinkedList<ICadDrawable> Items
    {
        get
        {
            return items;
        }
        set
        {
            items = value;
        }
    }

    internal void Clear()
    {
        if (items != null)
        {
            items.Clear();
        }
    }

    public void Render(GdiRenderState a)
    {
        if (items != null)
        {
            // First is null on an empty list, so the body never runs; Next is read only after the
            // current item has rendered.
            for (LinkedListNode<ICadDrawable> node = items.First!; node != null; node = node.Next!)
            {
                node.Value.Render(a);
            }
        }
    }

    public void Render(RasterContext a)
    {
        if (items != null)
        {
            // The RasterContext carries the base GDI state plus the rasterizer and is handed to
            // each item unchanged.
            for (LinkedListNode<ICadDrawable> node = items.First!; node != null; node = node.Next!)
            {
                node.Value.Render(a);
            }
        }
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        if (items != null)
        {
            for (LinkedListNode<ICadDrawable> node = items.First!; node != null; node = node.Next!)
            {
                node.Value.UpdateBounds(a, b);
            }
        }
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        if (items != null)
        {
            for (LinkedListNode<ICadDrawable> node = items.First!; node != null; node = node.Next!)
            {
                node.Value.Transform(a, b);
            }
        }
    }
}
