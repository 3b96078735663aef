/*
 * Enumerations the calendar grid uses to classify days, grid panels, cells and what they contain,
 * context-menu situations and entry drawing modes. Others set where the calendar starts, how the
 * month count is worked out, why the grid reloads and which outside change it is reacting to. Most
 * members have implicit values starting at 0, so reordering them changes their integers.
 */
using System;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// A new or default DayTypes value is WorkDay (0).
    /// </summary>
    public enum DayTypes
    {
        WorkDay,
        WeekendDay,
        NationalHoliday,
        RegionalHoliday
    }

    public enum PanelPartEnum
    {
        LeftHeader,
        TopHeader,
        EntryPanel,
        GroupEntry
    }

    /// <summary>
    /// The values are fixed from 1 to 7 and none is 0, so default(CommentTypEnum) matches no named
    /// member.
    /// </summary>
    public enum CommentTypEnum
    {
        Birthday = 1,
        Jubilee = 2,
        Project = 3,
        EntryComment = 4,
        Serial = 5,
        ZeitProfil = 6,
        EntryGroup = 7
    }

    public enum NumberOffMonthsCalculationTyp
    {
        WidthOfDisplaySet,
        HistorySet,
        Months12Count
    }

    public enum CellTypEnum
    {
        Empty,
        Abteilung,
        CalendarDate,
        Something
    }

    /// <summary>
    /// The default value is StartByCurrentMonth (0).
    /// </summary>
    public enum KalendarStartTyp
    {
        StartByCurrentMonth,
        StartByBusinessYear,
        StartByJanuary,
        StartByJanuaryWithToday
    }

    public enum UpdateTypEnum
    {
        Add,
        Update,
        Delete
    }

    /// <summary>
    /// Null comes first, so an unset value of this type is Null.
    /// </summary>
    public enum ExterneChangedVariant
    {
        Null,
        NewMitarbeiterCache,
        All,
        Corner,
        TopHeader,
        LeftHeader,
        EnryPanel,
        MitarbeiterInformationenenPanel,
        FeiertageChanged,
        Ausgeblendete,
        NeedUserListRefresh,
        CalendarEntryTypChanged,
        LoggedUserRightsChanged,
        TerminLeistenChanged,
        MitarbeiterSortierungChanged,
        PeriodChanged,
        KalendarView,
        AfterLogout
    }

    public enum EnumContextMenu
    {
        CellIsEmpty, GroupEntry, DatumInTopHeader, EntryIsInCell, CellIsAbteilung,
                        LeftHeaderIsMitarbeiter, LeftHeaderIsAbteilung,
        CalendarDateCell, CalendarDateLeftHeaderCell
    }

    /// <summary>
    /// An unset value is Null. Entry through UserNotWorking are the non-timeline kinds, and
    /// CalendarDate and Schicte are the timeline and plan kinds.
    /// </summary>
    public enum TypOfSometingInCellEnum
    {
        // Unbekannt
        Null,

        // Kein Timeline, Kein Kalender, Kein Plan Anzeig
        Entry,
        Deputy,
        IsDisaproval,
        IsCancelEntry,
        UserNotWorking,

        // Timeline Plan Anzeigen
        CalendarDate,
        Schicte
    }

    /// <summary>
    /// Normal is 0 and therefore the default.
    /// </summary>
    public enum DrawEntryTyp
    {
        /// <summary>
        /// Normale Entry Type
        /// </summary>
        Normal,
        Disaproval,
        Stellvertreter,
        /// <summary>
        /// Wird verwendt beim Entry erstellung oder Dialog aufruf
        /// </summary>
        Create,
        /// <summary>
        /// Bei Plan Ansicht
        /// </summary>
        Plan
    }

    /// <summary>
    /// FirstLoad is 0 and therefore the value of an unset ReloadTyp.
    /// </summary>
    public enum ReloadTyp
    {
        FirstLoad,
        NewLogin,
        PeriodChanged,
        ChangedAbteilungSelection,
        EntrysReload,
        FilterChanged,
        LocalPropertyChanged,
        Synchronize,
        SynchronizeNew,
        FullDialogReload,
        EntryTypeCheckChanged,
        TerminLeistenChanged,
        ExterneEventRefresh,
        GlobalCacheTemporaryEntrys
    }

}
