/*
 * Reads and writes a uint list as a count followed by that many count values; reading appends to
 * the given list without clearing it.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming {
	/// <summary>
	/// Reads and writes a counted list of unsigned integers.
	/// </summary>
	internal class UintListSerializer {
		public UintListSerializer() {
		}

		public static void ReadUIntList(IPersSubentDataReader reader, IList<uint> list) {
			uint count = reader.ReadCount();
			for (uint counter = 0; counter < count; counter++) {
				list.Add(reader.ReadCount());
			}
		}

		public static void WriteUIntList(IPersSubentDataWriter writer, IList<uint> list) {
			writer.WriteCount((uint)list.Count);
			foreach (uint value in list) {
				writer.WriteCount(value);
			}
		}
	}
}
