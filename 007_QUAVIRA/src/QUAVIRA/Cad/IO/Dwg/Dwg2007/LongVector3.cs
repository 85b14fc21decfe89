/*
 * Mutable holder for three signed 64-bit components; ToString inserts x, y and z into a format
 * string fetched from StringLookup.
 */
namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal class LongVector3
{
	private long x;

	private long y;

	private long z;

	public long X
	{
		get
		{
			return x;
		}
		set
		{
			x = value;
		}
	}

	public long Y
	{
		get
		{
			return y;
		}
		set
		{
			y = value;
		}
	}

	public long Z
	{
		get
		{
			return z;
		}
		set
		{
			z = value;
		}
	}

	public LongVector3(long x, long y, long z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(91528), x, y, z);
	}
}
