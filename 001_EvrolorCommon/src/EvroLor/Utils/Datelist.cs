using System.Collections.Generic;
using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// A list of dates (national or regional holidays, school holidays, own lists) in a tree: a
    /// region lies below its country and has the country's dates too.
    /// </summary>
    public class Datelist
    {
        public int DateListID { get; set; }

        public string DateListName { get; set; }

        public DateListType DateListType { get; set; }

        public CalendarDateList Dates { get; set; } = new CalendarDateList();

        public Datelist Parent { get; set; }

        public List<Datelist> Children { get; set; } = new List<Datelist>();

        public List<User> UserList { get; set; }

        public User Owner { get; set; }

        /// <summary>
        /// Colours as ARGB values.
        /// </summary>
        public int BackColor { get; set; }

        public int ForeColor { get; set; }

        public Datelist()
        {
        }

        public Datelist(int id, string name, DateListType type)
        {
            DateListID = id;
            DateListName = name;
            DateListType = type;
        }

        public Datelist(int id, string name, DateListType type, List<User> users, CalendarDateList dates, User owner, int backColor, int foreColor, Datelist parent)
            : this(id, name, type)
        {
            UserList = users;
            Dates = dates ?? new CalendarDateList();
            Owner = owner;
            BackColor = backColor;
            ForeColor = foreColor;
            Parent = parent;
        }

        /// <summary>
        /// The dates of this list and of the lists above it.
        /// </summary>
        public CalendarDateList GetAllDates()
        {
            CalendarDateList all = new CalendarDateList();
            for (Datelist list = this; list != null; list = list.Parent)
            {
                if (list.Dates != null)
                {
                    all.AddRange(list.Dates);
                }
            }
            return all;
        }
    }
}
