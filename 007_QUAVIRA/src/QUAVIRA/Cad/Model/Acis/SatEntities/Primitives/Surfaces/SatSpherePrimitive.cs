using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

/// <summary>
/// Abstraction for the <b>sphere</b> surface.
/// </summary>
public class SatSpherePrimitive : SatSurfacePrimitive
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
	/// Overrides method defined in <see cref="SatSurfacePrimitive"/> to read
	/// the specific part of sphere surfaces from <paramref name="input"/>.
	/// </summary>
	/// <param name="input">Contains raw sphere surface.</param>
	internal override void ReadParameters(
		SatReaderBase input
	)
	{
		// The sphere's own fields come before the common surface parameters read by the base call
		// at the end. WriteParameters keeps the same order.
		center = input.ReadPoint();
		radius = input.ReadDouble();
		// Pole directions and toggle options exist only from this version on. Older files default
		// to east along the X axis and north along the Z axis, and leave toggleOptions unset.
		if (input.Version >= AcisFormat.AcisVersion1_3_Gate04)
		{
			eastPoleDirection = input.ReadVector();
			northPoleDirection = input.ReadVector();
			toggleOptions = new ToggleOptions.ToggleOption08(input);
		}
		else
		{
			eastPoleDirection = QUAVIRA.Math.Vector3D.XAxis;
			northPoleDirection = QUAVIRA.Math.Vector3D.ZAxis;
		}

		// The common surface parameters follow the sphere fields in the record.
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
		output.WritePosition(center);
		output.WriteDouble(radius);
		// Same version gate as ReadParameters, so the vectors and toggles are written only where
		// they are read.
		if (output.Version >= AcisFormat.AcisVersion1_3_Gate04)
		{
			output.WriteVector(eastPoleDirection);
			output.WriteVector(northPoleDirection);
			output.WriteSymbol(toggleOptions);
		}

		// Written last, matching the read order.
		base.WriteParameters(output);
	}

	#endregion

	#region public const string TagName = "sphere";

	/// <summary>
	/// The tag name for this type of entity.
	/// </summary>
	public const string TagName = "sphere";

	#endregion

	#region private ToggleOptions.ToggleOption08 toggleOptions;

	/// <summary>
	/// Toggle options, only present in newer versions.
	/// </summary>
	private ToggleOptions.ToggleOption08 toggleOptions;

	#endregion

	#region private Point3D center;

	/// <summary>
	/// Center of sphere.
	/// </summary>
	private QUAVIRA.Math.Point3D center;

	#endregion

	#region private double radius;

	/// <summary>
	/// Radius of sphere.
	/// </summary>
	private double radius;

	#endregion

	#region private Vector3D eastPoleDirection

	/// <summary>
	/// East pole direction.
	/// </summary>
	private QUAVIRA.Math.Vector3D eastPoleDirection;

	#endregion

	#region private Vector3D northPoleDirection

	/// <summary>
	/// North pole direction.
	/// </summary>
	private QUAVIRA.Math.Vector3D northPoleDirection;

	#endregion
}
