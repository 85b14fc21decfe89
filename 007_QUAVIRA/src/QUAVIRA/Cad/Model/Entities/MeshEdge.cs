using System;
using System.Text;

namespace QUAVIRA.Cad.Model.Entities;

/// <summary>
/// A subdivision mesh edge.
/// </summary>
public class MeshEdge
{
    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    public MeshEdge()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public MeshEdge(int vertexIndex0, int vertexIndex1)
    {
        // Crease is not set here, so it keeps its default of 0.
        this.startVertexIndex = vertexIndex0;
        this.endVertexIndex = vertexIndex1;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public MeshEdge(int vertexIndex0, int vertexIndex1, double crease)
    {
        this.startVertexIndex = vertexIndex0;
        this.endVertexIndex = vertexIndex1;
        this.crease = crease;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Index of starting vertex.
    /// </summary>
    public int StartVertexIndex
    {
        get { return startVertexIndex; }
        set { startVertexIndex = value; }
    }
    private int startVertexIndex;

    /// <summary>
    /// Index of ending vertex.
    /// </summary>
    public int EndVertexIndex
    {
        get { return endVertexIndex; }
        set { endVertexIndex = value; }
    }
    private int endVertexIndex;

    /// <summary>
    /// Crease value.
    /// </summary>
    public double Crease
    {
        get { return crease; }
        set { crease = value; }
    }
    private double crease;

    #endregion

    #region Public Methods

    /// <summary>
    /// Creates a copy of this <see cref="MeshEdge"/>.
    /// </summary>
    /// <returns>A copy of this <see cref="MeshEdge"/>.</returns>
    public MeshEdge Clone()
    {
        // Every field is a value type, so the copy shares nothing with this edge and either one
        // can change without affecting the other.
        MeshEdge clone = new MeshEdge();
        clone.startVertexIndex = startVertexIndex;
        clone.endVertexIndex = endVertexIndex;
        clone.crease = crease;
        return clone;
    }

    /// <summary>
    /// Returns a <see cref="string"/> that represents the current <see cref="MeshEdge"/>.
    /// </summary>
    /// <returns>A <see cref="string"/> that represents the current <see cref="MeshEdge"/>.</returns>
    public override string ToString()
    {
        // Writes the start index, a looked-up separator, the end index, a second separator, then
        // the crease. For example, start 3, end 7 and crease 0.5 give those three numbers in that
        // order.
        return $"{startVertexIndex}{StringLookup.GetString(38292)}{endVertexIndex}{StringLookup.GetString(38302)}{crease}";
    }

    #endregion
}
