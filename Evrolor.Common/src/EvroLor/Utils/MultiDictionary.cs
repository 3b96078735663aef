using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// The value of a KeyValueValue a MultiDictionary is sorted by: the key, the unit level
    /// (Value1) or the priority (Value2).
    /// </summary>
    public enum MultiDictionaryPropertys
    {
        Key,
        OrgUnitLevel,
        Priority
    }

    /// <summary>
    /// Keys with two values each, in the order they were added.
    /// </summary>
    public class MultiDictionary : List<KeyValueValue>
    {
        public bool Contains(ulong key)
        {
            return this.Any(v => v.Key == key);
        }

        /// <summary>
        /// Sorts by the chosen value; entries with equal values keep their order.
        /// </summary>
        public void Sort(MultiDictionaryPropertys property, ListSortDirection direction)
        {
            List<KeyValueValue> sorted;
            switch (property)
            {
                case MultiDictionaryPropertys.Key:
                    sorted = direction == ListSortDirection.Ascending ? this.OrderBy(v => v.Key).ToList() : this.OrderByDescending(v => v.Key).ToList();
                    break;
                case MultiDictionaryPropertys.OrgUnitLevel:
                    sorted = direction == ListSortDirection.Ascending ? this.OrderBy(v => v.Value1).ToList() : this.OrderByDescending(v => v.Value1).ToList();
                    break;
                default:
                    sorted = direction == ListSortDirection.Ascending ? this.OrderBy(v => v.Value2).ToList() : this.OrderByDescending(v => v.Value2).ToList();
                    break;
            }
            Clear();
            AddRange(sorted);
        }
    }
}
