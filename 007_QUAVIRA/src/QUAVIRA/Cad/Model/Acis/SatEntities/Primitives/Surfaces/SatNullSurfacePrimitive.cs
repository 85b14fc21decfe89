#nullable enable
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

/// <summary>
/// Abstraction for the NULL_SURFACE surface.
/// </summary>
public class SatNullSurfacePrimitive : SatSurfacePrimitive
{
	#region public override string GetTag(int version)

	/// <summary>
	/// Returns <see cref="TagName"/>.
	/// </summary>
	/// <returns><see cref="TagName"/>.</returns>
	public override string GetTag(int version)
	{
		// Only the tag identifies this surface. Its overrides read and write nothing and do not
		// call the base, so the common surface parameters are neither read nor written.
		return TagName;
	}

	#endregion

	#region internal override void ReadParameters(SatReaderBase input)

	/// <summary>
	/// Overrides method defined in <see cref="SatSurfacePrimitive"/> to do
	/// nothing, because NULL_SURFACE has no other data.
	/// </summary>
	/// <param name="input">Ignored.</param>
	internal override void ReadParameters(
		SatReaderBase input
	)
	{
	}

	#endregion

	#region internal override void WriteParameters(SatWriterBase output)

	/// <summary>
	/// Overrides method defined in <see cref="SatSurfacePrimitive"/> to do
	/// nothing, because NULL_SURFACE has no other data.
	/// </summary>
	/// <param name="output">Ignored.</param>
	internal override void WriteParameters(
		SatWriterBase output
	)
	{
	}

	#endregion

	#region public const string TagName = "null_surface";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "null_surface";

	#endregion
}
