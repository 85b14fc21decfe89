namespace QUAVIRA.Cad.Model.Entities;

/// <summary>
/// Represents a gradient color with value between [0.0, 1.0] and a color at that point.
/// </summary>
public class DxfGradientColor
{
	#region Fields

	/// <summary>
	/// Neither the constructor nor the setter checks the 0.0 to 1.0 range, so callers must keep the
	/// value inside it.
	/// </summary>
	private double value;
	private Color color;

	#endregion

	#region Construction

	/// <summary>
	/// Default constructor.
	/// </summary>
	public DxfGradientColor()
	{
	}

	/// <summary>
	/// Constructor initializing <see cref="Value" /> and <see cref="Color" />.
	/// </summary>
	/// <param name="value">
	/// Gradient value between 0.0 and 1.0.
	/// </param>
	/// <param name="color">
	/// Color at gradient value.
	/// </param>
	public DxfGradientColor(double value, Color color)
	{
		this.value = value;
		this.color = color;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gradient value, number between 0.0 and 1.0.
	/// </summary>
	public double Value
	{
		get { return value; }
		set { this.value = value; }
	}

	/// <summary>
	/// Color at gradient value.
	/// </summary>
	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Returns a copy of this object.
	/// </summary>
	/// <returns>
	/// A copy of this object.
	/// </returns>
	public DxfGradientColor Clone()
	{
		DxfGradientColor result = new DxfGradientColor();
		// Clone goes through CopyFrom, so a new field needs copying only there.
		result.CopyFrom(this);
		return result;
	}

	/// <summary>
	/// Copies all the members from the given parameter into this object.
	/// </summary>
	/// <param name="from">
	/// The object to copy members from.
	/// </param>
	public void CopyFrom(DxfGradientColor from)
	{
		// A null argument throws a NullReferenceException here.
		value = from.value;
		color = from.color;
	}

	/// <inheritdoc />
	public override string ToString()
	{
		// The double is formatted with the current culture, so 0.5 may print as 0,5.
		return $"Value={value}, Color={color}";
	}

	#endregion
}
