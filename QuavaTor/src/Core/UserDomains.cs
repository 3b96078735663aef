/*
 * Holds the display data for one domain entry and provides a comparer that sorts such entries by
 * name.
 */
using System;
using System.Collections.Generic;
using EvroLor.Utils;
using QuavaTor.Core;

namespace QuavaTor.Core
{   
    public class UserDomainVM
    {
        public string Name { get; set; }
        public string Typ { get; set; }
        public string Beschreibung { get; set; }
        public string SID { get; set; }
        public ImageNames DomainImage { get; set; }
        public bool TopItem { get; set; }
    }

    public class UserDomainSorting : IComparer<UserDomainVM>
    {
        /// <summary>
        /// Uses string.CompareTo, which is culture-sensitive. A null x.Name throws, while a null
        /// y.Name makes x sort after it.
        /// </summary>
        public int Compare(UserDomainVM x, UserDomainVM y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }
}
