/*
 * Holds an empty helper class and NodeCollection, a plain List<Node> adding no members.
 */
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
    internal class LineDrawingHelper
    {

    public LineDrawingHelper()
    {
      
    }
    }

public class NodeCollection : List<Node>
{
  public NodeCollection()
  {
  }
}
}
