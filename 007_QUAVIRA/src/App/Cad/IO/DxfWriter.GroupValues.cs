/*
 * Carries DXF group code and value pairs, with a visitor step that writes a world-space point, an
 * enumeration of resource kinds, named group-code constants and a set of prebuilt pairs. A
 * GroupValue keeps its code and raw value and builds the text form only when asked, through
 * DxfGroupCodeTable, which also reports the value type and reference type for a code. Pairs
 * compare by code and by value equality, so the prebuilt pairs in CommonGroupValues can be matched
 * against other pairs with ==.
 */
using System;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Diagnostics;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO
{
	public partial class DxfWriter
	{
		internal partial class ExtendedDataVisitor : IExtendedDataValueVisitor
		{
			public void Visit(DxfExtendedData.WorldSpacePosition position)
			{
				// The coordinates go out in X, Y, Z order with codes 1011, 1021 and 1031, each ten
				// apart, so a reader can gather them back into one point.
				writer.WriteValue(1011, position.X);
				writer.WriteValue(1021, position.Y);
				writer.WriteValue(1031, position.Z);
			}
		}

		public enum ResourceTypes : short
		{
			Unknown = 0,
			Name = 1,
			String = 2,
			Bool = 3,
			Integer8 = 4,
			Integer16 = 5,
			Integer32 = 6,
			Double = 7,
			Angle = 8,
			Point = 9,
			BinaryChunk = 10,
			LayerName = 11,
			Handle = 12,
			ObjectId = 13,
			SoftPointerId = 14,
			HardPointerId = 15,
			SoftOwnershipId = 16,
			HardOwnershipId = 17,
			Integer64 = 18
		}
	}
	/// <summary>
	/// Immutable in code and value; only the cached text changes after construction.
	/// </summary>
	internal struct GroupValue : IDumpable
	{
		private readonly int code;

		private string cachedString;

		private readonly object rawValue;

		/// <summary>
		/// Code int.MinValue with a null value, so under == it matches only another pair with that
		/// code and a null value.
		/// </summary>
		public static readonly GroupValue Sentinel = new GroupValue(int.MinValue, null);

		public int GroupCode
		{
			get
			{
				return code;
			}
		}

		public object Value
		{
			get
			{
				return rawValue;
			}
		}

		public string StringValue
		{
			get
			{
				// The text is formatted once and then kept; a null raw value leaves the result
				// null.
				if (cachedString == null && rawValue != null)
				{
					cachedString = DxfGroupCodeTable.FormatValue(code, rawValue);
				}
				return cachedString;
			}
		}

		public short ShortValue
		{
			get
			{
				object o = Value;
				// Both 16-bit forms are accepted. A ushort is reinterpreted under the default
				// unchecked conversion, so 65535 comes back as -1.
				if (o is short)
				{
					return (short)o;
				}
				if (o is ushort)
				{
					return (short)(ushort)o;
				}
				// Any other boxed type, an int or a null value included, ends in this exception
				// rather than a conversion.
				throw new Exception(StringLookup.GetString(98446));
			}
		}

		public ushort UShortValue
		{
			get
			{
				object o = Value;
				if (o is ushort)
				{
					return (ushort)o;
				}
				// The mirror of ShortValue: a short of -1 comes back as 65535.
				if (o is short)
				{
					return (ushort)(short)o;
				}
				throw new Exception(StringLookup.GetString(98407));
			}
		}

		public System.ValueType ValueType
		{
			get
			{
				return DxfGroupCodeTable.GetValueType(code);
			}
		}

		public ReferenceType ReferenceType
		{
			get
			{
				return DxfGroupCodeTable.GetReferenceType(code);
			}
		}

		public GroupValue(int groupCode, object value, string valueString)
		{
			code = groupCode;
			// For code 0 the passed value is ignored; the trimmed text serves as both raw value
			// and cached text, so valueString must not be null here.
			if (groupCode == 0)
			{
				rawValue = (cachedString = valueString.Trim());
			}
			else
			{
				// Other codes keep the caller's value and text as given, with no check that the
				// two agree.
				rawValue = value;
				cachedString = valueString;
			}
		}

		public GroupValue(int groupCode, object value)
		{
			// No text is cached yet; StringValue builds it on first use.
			code = groupCode;
			rawValue = value;
			cachedString = null;
		}

		/// <summary>
		/// Formats with the given code rather than the pair's own and caches that result, so a
		/// later StringValue read returns this text too.
		/// </summary>
		public string GetStringValue(int groupCode)
		{
			if (cachedString == null && rawValue != null)
			{
				cachedString = DxfGroupCodeTable.FormatValue(groupCode, rawValue);
			}
			return cachedString;
		}

		public override string ToString()
		{
			return StringLookup.GetString(98384) + code + StringLookup.GetString(98393) + Value;
		}

		public override bool Equals(object obj)
		{
			return this == (GroupValue)obj;
		}

		public override int GetHashCode()
		{
			// The code alone is enough, since pairs that are equal under == always share a code.
			return code;
		}

		public static bool operator ==(GroupValue group1, GroupValue group2)
		{
			// The value comparison goes through the first value's Equals; when that value is null,
			// the pair matches only if the second value is null too.
			return group1.code == group2.code && (group1.Value?.Equals(group2.Value) ?? (group2.Value == null));
		}

		public static bool operator !=(GroupValue group1, GroupValue group2)
		{
			return !(group1 == group2);
		}

		public void Dump(DumpWriter writer)
		{
			writer.WriteField(StringLookup.GetString(98368), code);
			writer.WriteField(StringLookup.GetString(98379), StringValue);
		}
	}
	internal class DxfGroupCodes
	{
		/// <summary>
		/// The start and end markers share code 0, because the 0 code that opens one entity also
		/// closes the one before it.
		/// </summary>
		public const short StartCode = 0;

		public const short EndOfEntityCode = 0;

		public const short NameCode = 2;

		public const short LayerCode = 8;

		public const short SubclassMarkerCode = 100;

		public const short SecondaryNameCode = 3;

		public const short EmbeddedObjectMarkerCode = 101;

		public const short CommentCode = 999;

		public const short SpaceCode = 67;

		public const short ColorCode = 62;

		public const short LineWeightCode = 370;
	}
	internal class CommonGroupValues
	{
		/// <summary>
		/// An explicit static constructor, so that the values (whose names come through
		/// StringLookup) are made when one is first used, not as soon as a method that names them
		/// is compiled: DxfReader.Read names them after its licence check.
		/// </summary>
		static CommonGroupValues()
		{
		}

		/// <summary>
		/// Built with the two-argument constructor, so the string is stored untrimmed and its text
		/// form is produced on demand.
		/// </summary>
		public static readonly GroupValue ZeroCodeValue01 = new GroupValue(0, StringLookup.GetString(98357));

		public static readonly GroupValue ZeroCodeValue02 = new GroupValue(0, StringLookup.GetString(98365));

		public static readonly GroupValue TwoCodeValue01 = new GroupValue(2, StringLookup.GetString(98342));

		public static readonly GroupValue TwoCodeValue02 = new GroupValue(2, StringLookup.GetString(98351));

		public static readonly GroupValue ZeroCodeValue03 = new GroupValue(0, StringLookup.GetString(98327));

		public static readonly GroupValue TwoCodeValue03 = new GroupValue(2, StringLookup.GetString(98321));

		public static readonly GroupValue ZeroCodeValue04 = new GroupValue(0, StringLookup.GetString(98330));

		public static readonly GroupValue ZeroCodeValue05 = new GroupValue(0, StringLookup.GetString(98308));

		public static readonly GroupValue ZeroCodeValue06 = new GroupValue(0, StringLookup.GetString(98678));

		public static readonly GroupValue ZeroCodeValue07 = new GroupValue(0, StringLookup.GetString(98672));

		public static readonly GroupValue ZeroCodeValue08 = new GroupValue(0, StringLookup.GetString(98318));

		public static readonly GroupValue ZeroCodeValue09 = new GroupValue(0, StringLookup.GetString(98807));

		public static readonly GroupValue ZeroCodeValue10 = new GroupValue(0, StringLookup.GetString(98813));

		public static readonly GroupValue ZeroCodeValue11 = new GroupValue(0, StringLookup.GetString(98803));

		public static readonly GroupValue ZeroCodeValue12 = new GroupValue(0, StringLookup.GetString(98808));

		public static readonly GroupValue ZeroCodeValue13 = new GroupValue(0, StringLookup.GetString(98799));

		public static readonly GroupValue TwoCodeValue04 = new GroupValue(2, StringLookup.GetString(98793));

		public static readonly GroupValue ZeroCodeValue14 = new GroupValue(0, StringLookup.GetString(98770));

		public static readonly GroupValue ZeroCodeValue15 = new GroupValue(0, StringLookup.GetString(98780));

		public static readonly GroupValue ZeroCodeValue16 = new GroupValue(0, StringLookup.GetString(98757));

		public static readonly GroupValue TwoCodeValue05 = new GroupValue(2, StringLookup.GetString(98760));

		public static readonly GroupValue ZeroCodeValue17 = new GroupValue(0, StringLookup.GetString(98751));

		public static readonly GroupValue ZeroCodeValue18 = new GroupValue(0, StringLookup.GetString(98744));

		public static readonly GroupValue ZeroCodeValue19 = new GroupValue(0, StringLookup.GetString(98721));

		public static readonly GroupValue TwoCodeValue06 = new GroupValue(2, StringLookup.GetString(98730));

		public static readonly GroupValue TwoCodeValue07 = new GroupValue(2, StringLookup.GetString(98706));

		public static readonly GroupValue ZeroCodeValue20 = new GroupValue(0, StringLookup.GetString(98713));

		public static readonly GroupValue ZeroCodeValue21 = new GroupValue(0, StringLookup.GetString(98698));

		public static readonly GroupValue SubclassMarkerValue01 = new GroupValue(100, StringLookup.GetString(98682));

		public static readonly GroupValue SubclassMarkerValue02 = new GroupValue(100, StringLookup.GetString(98667));

		/// <summary>
		/// Unlike the two values above it, this one carries code 102, not 100.
		/// </summary>
		public static readonly GroupValue SubclassMarkerValue03 = new GroupValue(102, StringLookup.GetString(98654));
	}
}
