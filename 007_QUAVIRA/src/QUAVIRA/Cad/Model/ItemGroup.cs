using System.Collections.Generic;
using QUAVIRA.Cad.IO;
namespace QUAVIRA.Cad.Model
{
    /// <summary>
    /// A labelled group of values.
    /// </summary>
    internal class ItemGroup
    {
        private string label;
        private List<GroupValue> items;
        /// <summary>
        /// The list is stored as given, not copied, so later changes by the caller show through
        /// Items; null is neither checked nor replaced.
        /// </summary>
        public ItemGroup(string label, List<GroupValue> items)
        {
            this.label = label;
            this.items = items;
        }
        /// <summary>
        /// The label of this group.
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
        /// <summary>
        /// The values of this group.
        /// </summary>
        public List<GroupValue> Items
        {
            get { return items; }
            set { items = value; }
        }
    }
}
