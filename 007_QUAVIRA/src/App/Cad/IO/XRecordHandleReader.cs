/*
 * Reads group values from xrecord values as a sequence. The constructor flattens every record's
 * group values into one list, and each read returns the next value in order. Once the list is used
 * up, every read returns the supplied default.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO
{
	internal class XRecordHandleReader : HandleReader
	{
		private readonly List<GroupValue> values;

		private readonly GroupValue defaultValue;

		private int position;

		public string Location
		{
			get
			{
				return global::StringLookup.GetString(75195) + this.position.ToString() + global::StringLookup.GetString(75166) + this.values.Count.ToString();
			}
		}

		public XRecordHandleReader(GroupValue defaultValue, IEnumerable<DxfXRecordValue> recordValues)
		{
			this.defaultValue = defaultValue;
			this.values = new List<GroupValue>();
			using (IEnumerator<DxfXRecordValue> enumerator = recordValues.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					this.values.AddRange(enumerator.Current.ToGroupValues());
				}
			}
		}

		public GroupValue ReadGroup(DxfReader reader)
		{
			if (this.position < this.values.Count)
			{
				return this.values[this.position++];
			}
			return this.defaultValue;
		}

		public GroupValue ReadGroupRaw(DxfReader reader)
		{
			return ReadGroup(reader);
		}

		/// <summary>
		/// Ignores the code argument and returns the next value in order, exactly as
		/// ReadGroup(reader) does.
		/// </summary>
		public GroupValue ReadGroup(DxfReader reader, int code)
		{
			if (this.position < this.values.Count)
			{
				return this.values[this.position++];
			}
			return this.defaultValue;
		}

		public void Close(bool force)
		{
			// Moving the position to the count makes every later read return the default value.
			// For example, with 5 values the position becomes 5.
			this.position = this.values.Count;
		}
	}
}
