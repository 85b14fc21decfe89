using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Acis.SatEntities;

/// <summary>
/// Abstraction for all VERTEX_TEMPLATE entities.
/// </summary>
public class SatVertexTemplate : SatEntity
{
	#region public override string GetTag(int version)

	/// <summary>
	/// Returns <see cref="TagName"/>.
	/// </summary>
	/// <returns><see cref="TagName"/>.</returns>
	public override string GetTag(int version)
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
	internal override void ReadFields(SatReaderBase input)
	{
		base.ReadFields(input);
		int
			numItems = input.ReadInt();
		// A negative count is rejected before any item is read. A count of zero gives an empty
		// array, which WriteFields writes back as just the count 0.
		if (numItems < 0)
			throw new System.IO.InvalidDataException("Invalid number of vertex template items: " + numItems);
		List<int>
			items = new List<int>();
		for (
			int
				itemNr = 0;
			itemNr < numItems;
			itemNr++
		)
			items.Add(input.ReadInt());
		// Layout is a count followed by that many integers. WriteFields emits exactly this layout
		// from the array.
		templateItems = items.ToArray();
	}

	#endregion

	#region internal override void WriteFields(SatWriterBase output)

	/// <summary>
	/// Emit the content of this object to <paramref name="output"/> stream.
	/// </summary>
	/// <param name="output">
	/// An <see cref="SatWriterBase"/> to which the content of this object must be written.
	/// </param>
	internal override void WriteFields(SatWriterBase output)
	{
		base.WriteFields(output);
		int
			numItems = templateItems.Length;
		output.WriteInt(numItems);
		for (
			int
				itemNr = 0;
			itemNr < numItems;
			itemNr++
		)
			output.WriteInt(templateItems[itemNr]);
	}

	#endregion

	#region public const string TagName = "vertex_template";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "vertex_template";

	#endregion

	#region private int[] templateItems;

	/// <summary>
	/// Integer list - type TAG_ID, TAG_SIZE.
	/// </summary>
	private int[] templateItems;

	#endregion
}
