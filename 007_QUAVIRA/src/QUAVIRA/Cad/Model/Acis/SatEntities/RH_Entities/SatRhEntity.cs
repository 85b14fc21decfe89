namespace QUAVIRA.Cad.Model.Acis.SatEntities.RH_Entities;

/// <summary>
/// Base type of RH_BACKGROUND-RH_ENTITY, RH_LIGHT-RH_ENTITY, and
/// RH_MATERIAL-RH_ENTITY.
/// </summary>
public class SatRhEntity : SatEntity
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
	internal override void ReadFields(
		SatReaderBase input
	)
	{
		base.ReadFields(input);
		// This integer is not interpreted. It is kept as read so it can be written back unchanged,
		// and it must stay after the base fields to match WriteFields.
		unknownValue = input.ReadInt();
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
		// Written back in the same position it was read from.
		output.WriteInt(unknownValue);
	}

	#endregion

	#region public const string TagName = "rh_entity";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "rh_entity";

	#endregion

	#region private int unknownValue;

	/// <summary>
	/// Unknown integer value.
	/// </summary>
	private int unknownValue;

	#endregion
}
