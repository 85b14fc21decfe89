namespace QUAVIRA.Cad.Model.Acis.SatEntities;

/// <summary>
/// Abstraction for all TVERTEX entities.
/// </summary>
public class SatTVertex : SatVertex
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
		// Base vertex fields come first in the record, so this call must come before the parameter
		// reads. WriteFields uses the same order.
		base.ReadFields(input);
		edgeParameter = input.ReadDouble();
		// Older files store only the edge parameter. Shadow and owner then take its value, so all
		// three read the same.
		if (input.Version >= AcisFormat.AcisVersion215_0_Gate71)
		{
			shadowParameter = input.ReadDouble();
			ownerParameter = input.ReadDouble();
		}
		else
			shadowParameter = ownerParameter = edgeParameter;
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
		output.WriteDouble(edgeParameter);
		// Same version gate as ReadFields. For older versions only the edge parameter is written,
		// and the shadow and owner values are dropped.
		if (output.Version >= AcisFormat.AcisVersion215_0_Gate71)
		{
			output.WriteDouble(shadowParameter);
			output.WriteDouble(ownerParameter);
		}
	}

	#endregion

	#region public const string TagName = "tvertex-vertex";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "tvertex-vertex";

	#endregion

	#region private double edgeParameter;

	/// <summary>
	/// Program parameter value for vertex on edge.
	/// </summary>
	private double edgeParameter;

	#endregion

	#region private double shadowParameter;

	/// <summary>
	/// Edge shadow parameter value.
	/// </summary>
	private double shadowParameter;

	#endregion

	#region private double ownerParameter;

	/// <summary>
	/// Owner parameter value.
	/// </summary>
	private double ownerParameter;

	#endregion
}
