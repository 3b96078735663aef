/*
 * Wraps a calendar entry type in a copy of its six shown properties that adds a checked flag,
 * starting unchecked.
 */
using EvroLor.Utils;

namespace QuavaTor.DataFlexGrid
{
    public class CalendarEntryTypeCheckItem : CalendarEntryType
    {
        /// <summary>
        /// Values are copied once, so reassigning the source's properties later does not change
        /// this item.
        /// </summary>
        public CalendarEntryTypeCheckItem(CalendarEntryType item)
        {
            ID = item.ID;
            AbsName = item.AbsName;
            ShortName = item.ShortName;
            BackColor = item.BackColor;
            ForeColor = item.ForeColor;
            ClassLabel = item.ClassLabel;

            IsChecked = false;
        }

        public bool IsChecked { get; set; }
    }
}
