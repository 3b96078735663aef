using System;
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class DateListCollection : List<Datelist>
    {
        /// <summary>
        /// Every list of the collection with all of its children, depth-first and parent first;
        /// a list that is already in it (e.g. a child the collection also holds) comes once.
        /// </summary>
        public DateListCollection GetAllDateListsRecursive()
        {
            DateListCollection result = new DateListCollection();
            HashSet<Datelist> seen = new HashSet<Datelist>();
            foreach (Datelist item in this)
            {
                AddRecursive(item, result, seen);
            }
            return result;
        }

        private static void AddRecursive(Datelist item, DateListCollection result, HashSet<Datelist> seen)
        {
            if (item == null || !seen.Add(item))
            {
                return;
            }
            result.Add(item);
            foreach (Datelist child in item.Children)
            {
                AddRecursive(child, result, seen);
            }
        }

        /// <summary>
        /// The lists that match, as a collection again.
        /// </summary>
        public new DateListCollection FindAll(Predicate<Datelist> match)
        {
            DateListCollection result = new DateListCollection();
            result.AddRange(base.FindAll(match));
            return result;
        }
    }
}
