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

        public List<User> UserList { get; set; } = new List<User>();

        public User Owner { get; set; }

        /// <summary>
        /// Colours as ARGB values.
        /// </summary>
        public int BackColor { get; set; }

        public int ForeColor { get; set; }

        /// <summary>
        /// Land and region of a date bar, as "land-region" (e.g. "DE-BY"); empty when user-defined.
        /// </summary>
        public string LaenderRegionCode { get; set; }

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
        /// The list's own dates as ranges: days that follow each other and carry the same name.
        /// </summary>
        public CalendarDateRangeList Ranges
        {
            get
            {
                CalendarDateRangeList ranges = new CalendarDateRangeList();
                List<CalendarDate> dates = new List<CalendarDate>(Dates ?? new CalendarDateList());
                dates.Sort((a, b) => a.DateValue.CompareTo(b.DateValue));
                CalendarDateRange range = null;
                foreach (CalendarDate date in dates)
                {
                    if (range != null && date.Name == range.EndDate.Name && date.DateValue.Date <= range.EndDate.DateValue.Date.AddDays(1))
                    {
                        range.EndDate = date;
                    }
                    else
                    {
                        range = new CalendarDateRange { StartDate = date, EndDate = date };
                        ranges.Add(range);
                    }
                }
                return ranges;
            }
        }

        /// <summary>
        /// The range of this list that holds the date, or null.
        /// </summary>
        public CalendarDateRange GetCalendarDateRange(CalendarDate date)
        {
            foreach (CalendarDateRange range in Ranges)
            {
                if (date.DateValue.Date >= range.StartDate.DateValue.Date && date.DateValue.Date <= range.EndDate.DateValue.Date)
                {
                    return range;
                }
            }
            return null;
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
