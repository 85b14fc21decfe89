/*
 * A mutable holder for header values: product and producer names, a date text, major, minor and
 * build versions, a binary flag, a scale and two resolutions. No value is validated or derived
 * from another. Each setter stores what it is given, so the string properties can become null
 * despite their empty defaults.
 */
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model.Acis;

/// <summary>
/// Mutable ACIS header info useful for portably storing ACIS data.
/// </summary>
internal class AcisOptions
{
	private string productName = string.Empty;

	private string producerName = string.Empty;

	private string dateText = string.Empty;

	/// <summary>
	/// Starts at -1.0 and keeps that value until a caller sets one.
	/// </summary>
	private double scale = -1.0;

	/// <summary>
	/// Defaults of 1E-06 (linear) and 1E-10 (normal) are stored as they are; nothing here keeps
	/// them positive.
	/// </summary>
	private double linearResolution = 1E-06;

	private double normalResolution = 1E-10;

	private int majorVersion;

	private int minorVersion;

	private int buildVersion;

	private bool isBinary;

	public int MajorVersion
	{
		get
		{
			return majorVersion;
		}
		set
		{
			majorVersion = value;
		}
	}

	public int MinorVersion
	{
		get
		{
			return minorVersion;
		}
		set
		{
			minorVersion = value;
		}
	}

	public int BuildVersion
	{
		get
		{
			return buildVersion;
		}
		set
		{
			buildVersion = value;
		}
	}

	public bool IsBinary
	{
		get
		{
			return isBinary;
		}
		set
		{
			isBinary = value;
		}
	}

	public string ProductName
	{
		get
		{
			return productName;
		}
		set
		{
			productName = value;
		}
	}

	public string ProducerName
	{
		get
		{
			return producerName;
		}
		set
		{
			producerName = value;
		}
	}

	public string DateText
	{
		get
		{
			return dateText;
		}
		set
		{
			dateText = value;
		}
	}

	public double Scale
	{
		get
		{
			return scale;
		}
		set
		{
			scale = value;
		}
	}

	public double LinearResolution
	{
		get
		{
			return linearResolution;
		}
		set
		{
			linearResolution = value;
		}
	}

	public double NormalResolution
	{
		get
		{
			return normalResolution;
		}
		set
		{
			normalResolution = value;
		}
	}

	public AcisOptions()
	{
	}
}
