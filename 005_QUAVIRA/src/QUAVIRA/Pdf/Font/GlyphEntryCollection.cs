/*
 * Holds GlyphEntry objects in insertion order and splits them into assigned and unassigned groups.
 * It tests each entry's IsAssigned flag on every call and keeps no cached counts, so results
 * follow any Advance calls made since.
 */
using System.Collections;
using System.Collections.Generic;

namespace QUAVIRA.Pdf.Font
{
	class GlyphEntryCollection : IEnumerable<GlyphEntry>
	{
		readonly IList<GlyphEntry> fSubsets = new List<GlyphEntry>();


		public void Add(GlyphEntry subset)
		{
			this.fSubsets.Add(subset);
		}


		/// <summary>
		/// Gives the indexer the metadata name GlyphEntryAtIndex. An index outside 0 to Count-1
		/// throws from the underlying list.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("GlyphEntryAtIndex")]
		public GlyphEntry this[int index]
		{
            get { return this.fSubsets[index]; }
		}


        public int Count
		{
			get { return this.fSubsets.Count; }
		}


        /// <summary>
        /// Scans every entry on each access, so the cost grows with Count.
        /// </summary>
        public int AssignedCount
        {
            get
            {
                int count = 0;
                foreach (GlyphEntry subset in this.fSubsets)
                    if (subset.IsAssigned)
                        count++;
                return count;
            }
        }


		/// <summary>
		/// Presizes the list from AssignedCount, which scans the entries once, then scans them a
		/// second time to collect the matches in insertion order.
		/// </summary>
		public GlyphEntry[] Assigned
		{
			get 
            {
                List<GlyphEntry> subsets = new List<GlyphEntry>(this.AssignedCount);
                foreach (GlyphEntry subset in this)
                    if (subset.IsAssigned)
                        subsets.Add(subset);
				return subsets.ToArray();
            }
		}


		public int UnassignedCount
		{
			// Derived rather than counted: with 5 entries of which 2 are assigned, this gives 5 -
			// 2 = 3.
			get { return this.fSubsets.Count - this.AssignedCount; }
		}


		public GlyphEntry[] Unassigned
		{
			get 
            {
                List<GlyphEntry> subsets = new List<GlyphEntry>(this.UnassignedCount);
                foreach (GlyphEntry subset in this)
                    if (subset.IsUnassigned)
                        subsets.Add(subset);
				return subsets.ToArray();
            }
		}


		#region IEnumerable<GlyphEntry> Members

		public IEnumerator<GlyphEntry> GetEnumerator()
		{
			return this.fSubsets.GetEnumerator();
		}

		#endregion


		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
    }
}
