/*
 * Pairs an untyped value with a TraceKind tag. Both stay mutable after construction, and ToString
 * joins the kind, a looked-up separator and the value.
 */
using System.Text;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model.Acis;

internal class TaggedValue
{
	private TraceKind kind;

	private object value;

	public object Value
	{
		get
		{
			return value;
		}
		set
		{
			this.value = value;
		}
	}

	internal TraceKind Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	public TaggedValue(TraceKind kind, object value)
	{
		this.kind = kind;
		this.value = value;
	}

	public override string ToString()
	{
		return $"{kind}{StringLookup.GetString(41881)}{value}";
	}
}
