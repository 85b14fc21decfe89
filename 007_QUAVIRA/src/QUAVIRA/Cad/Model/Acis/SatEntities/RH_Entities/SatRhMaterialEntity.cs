namespace QUAVIRA.Cad.Model.Acis.SatEntities.RH_Entities;

/// <summary>
/// Abstraction for the RH_MATERIAL-RH_ENTITY entities.
/// </summary>
public class SatRhMaterialEntity : SatRhEntity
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
		// Four shaders follow the base fields in a fixed order. WriteFields writes them in the
		// same order, so reordering either method changes the file layout.
		firstShader = QUAVIRA.Cad.Model.Acis.SatShader.SatShader.ReadShader(input);
		secondShader = QUAVIRA.Cad.Model.Acis.SatShader.SatShader.ReadShader(input);
		thirdShader = QUAVIRA.Cad.Model.Acis.SatShader.SatShader.ReadShader(input);
		fourthShader = QUAVIRA.Cad.Model.Acis.SatShader.SatShader.ReadShader(input);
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
		// Same order as ReadFields: first, second, third, fourth.
		QUAVIRA.Cad.Model.Acis.SatShader.SatShader.WriteShaderTo(output, firstShader);
		QUAVIRA.Cad.Model.Acis.SatShader.SatShader.WriteShaderTo(output, secondShader);
		QUAVIRA.Cad.Model.Acis.SatShader.SatShader.WriteShaderTo(output, thirdShader);
		QUAVIRA.Cad.Model.Acis.SatShader.SatShader.WriteShaderTo(output, fourthShader);
	}

	#endregion

	#region public const string TagName = "rh_material-rh_entity";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "rh_material-rh_entity";

	#endregion

	#region private SatShader firstShader, secondShader, thirdShader, fourthShader;

	/// <summary>
	/// The shaders attached to this entity.
	/// </summary>
	private QUAVIRA.Cad.Model.Acis.SatShader.SatShader
		firstShader,
		secondShader,
		thirdShader,
		fourthShader;

	#endregion
}
