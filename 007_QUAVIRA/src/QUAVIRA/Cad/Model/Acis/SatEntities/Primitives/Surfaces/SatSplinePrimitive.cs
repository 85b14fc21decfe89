using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

/// <summary>
/// Abstraction for the SPLINE_SURFACE primitive.
/// </summary>
public class SatSplinePrimitive : SatSurfacePrimitive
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

	#region internal override void ReadParameters(SatReaderBase input)

	/// <summary>
	/// Read this primitive from the <paramref name="input"/> source.
	/// </summary>
	/// <param name="input">The source for raw data.</param>
	internal override void ReadParameters(
		SatReaderBase input
	)
	{
		// Toggle options come first and exist only from this version on. For older files the field
		// is left unset and WriteParameters does not write it.
		if (input.Version >= AcisFormat.AcisVersion1_3_Gate06)
			toggleOptions = new ToggleOptions.ToggleOption03(input);

		// The sub surface is read through a static dispatcher into a field declared nullable.
		// WriteSubEntity writes it back at the same position.
		subSurface = SatSubSurfacePrimitive.ReadSubEntity(input);
		// The common surface parameters follow the sub surface.
		base.ReadParameters(input);
	}

	#endregion

	#region internal override void WriteParameters(SatWriterBase output)

	/// <summary>
	/// Emit the content of this object to <paramref name="output"/> stream.
	/// </summary>
	/// <param name="output">
	/// An <see cref="SatWriterBase"/> to which the content of this object must be written.
	/// </param>
	internal override void WriteParameters(
		SatWriterBase output
	)
	{
		// Same version gate as ReadParameters, so toggle data is written only for versions that
		// read it.
		if (output.Version >= AcisFormat.AcisVersion1_3_Gate06)
			output.WriteSymbol(toggleOptions);

		SatSubSurfacePrimitive.WriteSubEntity(output, subSurface);
		base.WriteParameters(output);
	}

	#endregion

	#region public const string TagName = "spline";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "spline";

	#endregion

	#region private ToggleOptions.ToggleOption03 toggleOptions;

	/// <summary>
	/// Toggle options, only present in newer versions.
	/// </summary>
	private ToggleOptions.ToggleOption03 toggleOptions;

	#endregion

	#region private SatSubSurfacePrimitive? subSurface;

	/// <summary>
	/// The sub surface defining this spline surface.
	/// </summary>
	private QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SatSubSurfacePrimitive?
		subSurface;

	#endregion
}
