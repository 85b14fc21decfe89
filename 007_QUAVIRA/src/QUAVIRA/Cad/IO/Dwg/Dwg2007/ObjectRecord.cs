/*
 * Abstract base storing an offset, size, position and dirty flag for a record. Clone is left to
 * subclasses, and CopyFrom copies all four fields from another record.
 */
using System;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal abstract class ObjectRecord : ICloneable
{
	private long offset;

	private ulong size;

	private long position;

	private bool isDirty;

	public long Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	public ulong Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
		}
	}

	public long Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
		}
	}

	public bool IsDirty
	{
		get
		{
			return isDirty;
		}
		set
		{
			isDirty = value;
		}
	}

	public abstract object Clone();

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(91421), offset, size, position);
	}

	/// <summary>
	/// Overwrites every base field with those of other, so a null argument throws
	/// NullReferenceException.
	/// </summary>
	public void CopyFrom(ObjectRecord other)
	{
		offset = other.offset;
		size = other.size;
		position = other.position;
		isDirty = other.isDirty;
	}
}
