/*
 * Holds what one grid cell needs before it is drawn: its cell type, with flags derived from that
 * type, holiday and workday flags, a tooltip, two availability counts and the items placed in the
 * cell.
 */
using EvroLor.Utils;
using System.Collections.Generic;

namespace QuavaTor.DataFlexGrid
{
    public class PreVisualOneCell
    {
        public List<SomethingInCell> ListOfSomething { get; set; } = new List<SomethingInCell>();
        public CellTypEnum CellTyp { get; set; }
        public bool IsAbteilung { get { return CellTyp == CellTypEnum.Abteilung; } }
        public bool IsCalendarDate { get { return CellTyp == CellTypEnum.CalendarDate; } }
        public bool IsSomethingInCell { get { return CellTyp == CellTypEnum.Something; } }
        public bool IsWorkDay { get; set; }
        public bool IsRegionHoliday { get; set; }
        public bool IsHoliday { get; set; }
        public string HolidayName { get; set; }
        public string MultiToolTip { get; set; }
        public int AvailabilityCount { get; set; }
        public int AvailabilityHierarchicalSummingCount { get; set; }
        /// <summary>
        /// Returns true at the first item marked as not working. For any cell type other than
        /// Something, or when the list is empty, it returns false and does not check the list.
        /// </summary>
        public bool IsUserNotWorking()
        {
            var res = false;
            if (IsSomethingInCell)
            {
                foreach (var item in ListOfSomething)
                {
                    if (item.IsUserNotWorking)
                    {
                        res = true;
                        break;
                    }
                }
            }
            return res;
        }

    }
}
