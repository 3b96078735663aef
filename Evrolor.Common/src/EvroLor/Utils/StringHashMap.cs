using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// Values of any type by string key, kept in the order they were added. Reports get their
    /// parameters and labels in one and return their result in one.
    /// </summary>
    public class StringHashMap : IEnumerable<StringHashMap.Entry>
    {
        /// <summary>
        /// One key with its value, as GetList returns them.
        /// </summary>
        public class Entry
        {
            public string Label { get; private set; }

            public object Value { get; internal set; }

            internal Entry(string label, object value)
            {
                Label = label;
                Value = value;
            }
        }

        private readonly List<Entry> entries = new List<Entry>();
        private readonly Dictionary<string, Entry> index = new Dictionary<string, Entry>();

        /// <summary>
        /// Adds the value under the key. A key that is already there keeps its first value, so
        /// a caller that wants to replace it removes it first.
        /// </summary>
        public void Add(string key, object value)
        {
            if (index.ContainsKey(key))
            {
                return;
            }
            Entry entry = new Entry(key, value);
            entries.Add(entry);
            index.Add(key, entry);
        }

        /// <summary>
        /// An enum member as key stands for its name (the progress dialog's ProgressUnit keys).
        /// </summary>
        public void Add(Enum key, object value)
        {
            Add(key.ToString(), value);
        }

        public object Value(Enum key)
        {
            return Value(key.ToString());
        }

        public IEnumerator<Entry> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The value of the key, or null when the key is not there.
        /// </summary>
        public object Value(string key)
        {
            Entry entry;
            return index.TryGetValue(key, out entry) ? entry.Value : null;
        }

        public bool ContainsKey(string key)
        {
            return index.ContainsKey(key);
        }

        public void Remove(string key)
        {
            Entry entry;
            if (index.TryGetValue(key, out entry))
            {
                index.Remove(key);
                entries.Remove(entry);
            }
        }

        public List<string> GetKeys()
        {
            return entries.Select(e => e.Label).ToList();
        }

        public IEnumerable<Entry> GetList()
        {
            return entries.ToList();
        }
    }
}
