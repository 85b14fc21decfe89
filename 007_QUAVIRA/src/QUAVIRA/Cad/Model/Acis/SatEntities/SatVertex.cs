namespace QUAVIRA.Cad.Model.Acis.SatEntities;

/// <summary>
/// Abstraction of all VERTEX entities.
/// </summary>
public class SatVertex : SatGraphicalEntity
{
	#region public override string GetTag(int version)

	/// <summary>
	/// Returns <see cref="TagName"/>.
	/// </summary>
	/// <returns><see cref="TagName"/>.</returns>
	public override string GetTag(
		int version
	)
	{
		return TagName;
	}

	#endregion

	#region internal override void ReadFields(SatReaderBase input)

	/// <summary>
	/// Read this entity from <paramref name="input"/> stream.
	/// </summary>
	/// <param name="input">
	/// An <see cref="SatReaderBase"/> from which the attribute of this entity can be read.
	/// </param>
	internal override void ReadFields(
		SatReaderBase input
	)
	{
		base.ReadFields(input);
		int
			edgeIndex = input.ReadPointer();
		// A negative pointer means the vertex has no edge.
		if (edgeIndex < 0)
			edge = null;
		else
		{
			// If the lookup gives null, PatchEdge is registered for that index so the field can be
			// set later by the reader. A record of another type at that index makes the cast
			// throw.
			edge = (SatEdge) input[edgeIndex];
			if (edge == null)
				input.RegisterEntity(edgeIndex, PatchEdge);
		}
		// The vertex type is stored only from this version on; older files leave it Uninitialized.
		// The order edge, type, point must match WriteFields.
		if (input.Version >= AcisFormat.AcisVersion212_0_Gate67)
			vertexType = (VertexTypeEnum) input.ReadInt();
		else
			vertexType = VertexTypeEnum.Uninitialized;
		int
			pointIndex = input.ReadPointer();
		if (pointIndex < 0)
			point = null;
		else
		{
			// Same handling as the edge: a negative pointer gives null, and a null lookup
			// registers PatchPoint for later.
			point = (SatPoint) input[pointIndex];
			if (point == null)
				input.RegisterEntity(pointIndex, PatchPoint);
		}
	}

	#endregion

	#region internal override void WriteFields(SatWriterBase output)

	/// <summary>
	/// Emit the content of this object to <paramref name="output"/> stream.
	/// </summary>
	/// <param name="output">
	/// An <see cref="SatWriterBase"/> to which the content of this object must be written.
	/// </param>
	internal override void WriteFields(
		SatWriterBase output
	)
	{
		base.WriteFields(output);
		output.WritePointer(edge);
		// The type is written only for versions that read it, so a file written at a given version
		// reads back at that version.
		if (output.Version >= AcisFormat.AcisVersion212_0_Gate67)
			output.WriteInt((int) vertexType);
		output.WritePointer(point);
	}

	#endregion

	#region public override void CollectWireframes(IndexedWireframeCollection wires)

	/// <inheritdoc />
	public override void CollectWireframes(
		IndexedWireframeCollection wires
	)
	{
		// A vertex becomes a zero-length wire whose start and end share one point index. For
		// example, point index 5 gives wire (5, 5).
		int
			pointIndex = wires.AddPoint(point);
		wires.AddWire(pointIndex, pointIndex);
	}

	#endregion

	#region public SatEdge Edge

	/// <summary>
	/// The edge of this vertex, or <b>null</b> if not known.
	/// </summary>
	public SatEdge Edge => edge;

	#endregion

	#region public SatPoint Point

	/// <summary>
	/// The point of this vertex, or <b>null</b> if not known.
	/// </summary>
	public SatPoint Point => point;

	#endregion

	#region public VertexTypeEnum VertexType

	/// <summary>
	/// Type of vertex, or <see cref="VertexTypeEnum.Uninitialized"/> if not known.
	/// </summary>
	public VertexTypeEnum VertexType => vertexType;

	#endregion

	#region public enum VertexTypeEnum

#pragma warning disable CA1027

	/// <summary>
	/// Used to indicate vertex type.
	/// </summary>
	public enum VertexTypeEnum
	{
		/// <summary>
		/// The first vertex of an edge.
		/// </summary>
		First = 0,

		/// <summary>
		/// The second vertex of an edge.
		/// </summary>
		Second = 1,

		/// <summary>
		/// The type hasn't been set yet.
		/// </summary>
		Uninitialized = 2
	}

#pragma warning restore CA1027

	#endregion

	#region public const string TagName = "vertex";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "vertex";

	#endregion

	#region private SatEdge edge;

	/// <summary>
	/// Edge to which this vertex belongs, or <b>null</b> if not known.
	/// </summary>
	private SatEdge edge;

	#endregion

	#region private SatPoint point;

	/// <summary>
	/// 3-space coordinates of this vertex, or <b>null</b> if not known.
	/// </summary>
	private SatPoint point;

	#endregion

	#region private VertexTypeEnum vertexType;

	/// <summary>
	/// Type of vertex.
	/// </summary>
	private VertexTypeEnum vertexType;

	#endregion

	#region private void PatchEdge(SatEntity entity)

	/// <summary>
	/// Patch <see cref="edge"/>.
	/// </summary>
	/// <param name="entity"></param>
	private void PatchEdge(SatEntity entity)
	{
		// Invoked by the reader with the entity registered for the edge index. A non-edge entity
		// makes the cast throw InvalidCastException.
		edge = (SatEdge) entity;
	}

	#endregion

	#region private void PatchPoint(SatEntity entity)

	/// <summary>
	/// Patch <see cref="point"/>.
	/// </summary>
	/// <param name="entity"></param>
	private void PatchPoint(SatEntity entity)
	{
		point = (SatPoint) entity;
	}

	#endregion
}
