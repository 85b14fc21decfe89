namespace QUAVIRA.Cad.Model.Acis.SatEntities.RH_Entities;

/// <summary>
/// Abstraction for the RH_LIGHT-RH_ENTITY entities.
/// </summary>
public class SatRhLightEntity : SatRhEntity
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
		// The base first reads the rh_entity integer, then the single shader follows. WriteFields
		// writes in the same order so the record round-trips.
		shader = QUAVIRA.Cad.Model.Acis.SatShader.SatShader.ReadShader(input);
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
		// The shader goes through the static helper that matches ReadShader, after the base
		// fields.
		QUAVIRA.Cad.Model.Acis.SatShader.SatShader.WriteShaderTo(output, shader);
	}

	#endregion

	#region public const string TagName = "rh_light-rh_entity";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "rh_light-rh_entity";

	#endregion

	#region private SatShader shader;

	/// <summary>
	/// The shader attached to this entity.
	/// </summary>
	private QUAVIRA.Cad.Model.Acis.SatShader.SatShader shader;

	#endregion
}
