/*
 * Represents one item inside a grid cell. TypOfSometingInCell sets its kind and the Is* properties
 * read that kind. Each constructor sets the kind and only the data that kind uses: an entry, a
 * calendar date or an id.
 */
using Evrolor.Common;
using EvroLor.Utils;

namespace QuavaTor.DataFlexGrid
{
    public class SomethingInCell
    {
        public TypOfSometingInCellEnum TypOfSometingInCell { get; set; }
        public CalendarEntryLight calendarEntry { get; set; }
        public bool StartNachmittag { get; set; }
        public bool EndVormittag { get; set; }
        /// <summary>
        /// Defaults to true, so an item is treated as covering a single day unless this is set
        /// otherwise.
        /// </summary>
        public bool IsOneDayEntry { get; set; } = true;
        public CalendarDate CalDate { get; set; }
        public ulong? SchichteId { get; set; }

        public bool IsEntryInCell
        {
            get { return TypOfSometingInCell == TypOfSometingInCellEnum.Entry; }
        }
        public bool IsUserNotWorking
        {
            get { return TypOfSometingInCell == TypOfSometingInCellEnum.UserNotWorking; }
        }
        public bool IsAnyEntryInCell
        {
            // Counts both an own entry and a deputy entry, unlike IsEntryInCell, which counts only
            // Entry.
            get { return TypOfSometingInCell == TypOfSometingInCellEnum.Entry || TypOfSometingInCell == TypOfSometingInCellEnum.Deputy; }
        }
        public bool IsCalendarDateInCell
        {
            get { return TypOfSometingInCell == TypOfSometingInCellEnum.CalendarDate; }
        }
        public SomethingInCell(TypOfSometingInCellEnum typ)
        {
            TypOfSometingInCell = typ;
        }
        public SomethingInCell(CalendarEntryLight entry)
        {
            calendarEntry = entry;
            TypOfSometingInCell = TypOfSometingInCellEnum.Entry;
        }
        /// <summary>
        /// Sets the kind to Deputy but keeps neither argument, so calendarEntry stays null.
        /// </summary>
        public SomethingInCell(CalendarEntry entr, bool isDeputyy)
        {
            calendarEntry = null;
            TypOfSometingInCell = TypOfSometingInCellEnum.Deputy;
        }
        /// <summary>
        /// The bool only picks this overload. Its value is not read, so passing false still gives
        /// Deputy.
        /// </summary>
        public SomethingInCell(CalendarEntryLight entry, bool isDeputy)
        {
            calendarEntry = entry;
            TypOfSometingInCell = TypOfSometingInCellEnum.Deputy;
        }
        public SomethingInCell(CalendarDate cd)
        {
            CalDate = cd;
            TypOfSometingInCell = TypOfSometingInCellEnum.CalendarDate;
        }
        /// <summary>
        /// Used for items of the Schicte kind. The id may be null.
        /// </summary>
        public SomethingInCell(ulong? schichteId)
        {
            SchichteId = schichteId;
            TypOfSometingInCell = TypOfSometingInCellEnum.Schicte;
        }

    }
}
