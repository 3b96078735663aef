using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The leave account of one user for one year, as calculated on CalculationDate (all values
    /// in days). The absence manager fills it.
    /// </summary>
    public class VacationYearStatistics
    {
        /// <summary>
        /// Whose account and which year (the row of VacationLimit), and the bounds of the year.
        /// </summary>
        public EvroLor.UserManagement.User User { get; set; }

        public int YearNumber { get; set; }

        public DateTime YearStartDate { get; set; }

        public DateTime YearEndDate { get; set; }

        public DateTime CalculationDate { get; set; }

        /// <summary>
        /// Annual leave of the year.
        /// </summary>
        public decimal AnnualLeave { get; set; }

        /// <summary>
        /// Leave carried over from the previous year.
        /// </summary>
        public decimal CarriedLeave { get; set; }

        /// <summary>
        /// True when the carried leave was set by hand and is not recalculated.
        /// </summary>
        public bool CarriedLeaveIsModified { get; set; }

        public decimal SpecialLeave { get; set; }

        /// <summary>
        /// Why the special leave was granted.
        /// </summary>
        public string SpecialLeaveComment { get; set; }

        /// <summary>
        /// Additional leave on top of the special leave.
        /// </summary>
        public decimal Zusatzurlaub { get; set; }

        /// <summary>
        /// The whole entitlement of the year.
        /// </summary>
        public decimal LeaveEntitlement { get; set; }

        public decimal LeavePaidBeforeExpiry { get; set; }

        public decimal LeavePaidAfterExpiry { get; set; }

        /// <summary>
        /// The date the carried leave expires, if it does.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Carried leave that expired unused.
        /// </summary>
        public decimal ExpiredLeave { get; set; }

        public decimal LeaveSubtractionsApproved { get; set; }

        public decimal LeaveSubtractionsRequested { get; set; }

        public decimal LeaveSubtractionsApprovedEndYear { get; set; }

        public decimal LeaveSubtractionsRequestedEndYear { get; set; }

        /// <summary>
        /// Approved and requested leave up to the expiry date.
        /// </summary>
        public decimal LeaveSubstractionsApprovedUptoDueDate { get; set; }

        public decimal LeaveSubstractionsRequestedUptoDueDate { get; set; }

        private decimal leaveRemaining;

        /// <summary>
        /// Leave left at the end of the year. While CalculateRequestedEx is set it is worked out
        /// from the current figures (so edits show at once), counting requested leave as taken.
        /// </summary>
        public decimal LeaveRemaining
        {
            get
            {
                if (!CalculateRequestedEx)
                {
                    return leaveRemaining;
                }
                decimal expiredByYearEnd = ExpiryDate.HasValue && ExpiryDate.Value <= YearEndDate ? ExpiredLeave : 0m;
                return AnnualLeave + CarriedLeave + SpecialLeave + Zusatzurlaub
                    - LeavePaidBeforeExpiry - LeavePaidAfterExpiry
                    - LeaveSubtractionsApprovedEndYear - LeaveSubtractionsRequestedEndYear - expiredByYearEnd;
            }
            set { leaveRemaining = value; }
        }

        /// <summary>
        /// See LeaveRemaining.
        /// </summary>
        public bool CalculateRequestedEx { get; set; }

        /// <summary>
        /// The carried leave as last saved by hand.
        /// </summary>
        public decimal CarriedLeaveCache { get; set; }

        /// <summary>
        /// Sum of the leave modifications of the year (entries of class LEAVEMOD_PRESENCE).
        /// </summary>
        public decimal LeaveModifiersTotal { get; set; }

        /// <summary>
        /// Leave remaining on CalculationDate.
        /// </summary>
        public decimal LeaveRemainingOnDueDate { get; set; }

        public string VacationNote { get; set; }

        /// <summary>
        /// The entries of the user the statistics were calculated from.
        /// </summary>
        public CalendarEntryList UserEntries { get; set; } = new CalendarEntryList();

        /// <summary>
        /// When the leave carried into the year expires, for the label: the stored day and month
        /// in the given year, prefixed with textAm while it lies ahead and textIst once it has
        /// passed; textNone when no expiry is set (none, or the "never" date in 2200).
        /// </summary>
        public string VerfaelltText(string textAm, string textIst, string textNone, int year)
        {
            if (!ExpiryDate.HasValue || ExpiryDate.Value.Year >= 2200)
            {
                return textNone;
            }
            DateTime verfall = new DateTime(year, ExpiryDate.Value.Month, Math.Min(ExpiryDate.Value.Day, DateTime.DaysInMonth(year, ExpiryDate.Value.Month)));
            return (verfall < DateTime.Today ? textIst : textAm) + " " + verfall.ToShortDateString();
        }

        /// <summary>
        /// Approved leave of the year in days.
        /// </summary>
        public string GenemigtText(bool showDenied)
        {
            return LeaveSubtractionsApprovedEndYear.ToString("0.##");
        }

        /// <summary>
        /// The approved entries of the year, one per line; with showDenied the refused ones too.
        /// </summary>
        public string GenemigtToolTip(bool showDenied)
        {
            return EntryLines(e => e.IsCompleted, showDenied);
        }

        /// <summary>
        /// Requested (not yet decided) leave of the year in days.
        /// </summary>
        public string BeantragtText(bool showDenied)
        {
            return LeaveSubtractionsRequestedEndYear.ToString("0.##");
        }

        /// <summary>
        /// The requested entries of the year, one per line; with showDenied the refused ones too.
        /// </summary>
        public string BeantragtToolTip(bool showDenied)
        {
            return EntryLines(e => e.IsApplication, showDenied);
        }

        private string EntryLines(Func<CalendarEntry, bool> filter, bool showDenied)
        {
            StringBuilder lines = new StringBuilder();
            IEnumerable<CalendarEntry> entries = UserEntries == null ? Enumerable.Empty<CalendarEntry>()
                : UserEntries.Where(e => filter(e) || (showDenied && (e.ActualStatus == CalendarEntryChangeTypes.DISAPPROVAL || e.ActualStatus == CalendarEntryChangeTypes.DEPUTYDISAPPROVAL)));
            foreach (CalendarEntry entry in entries.OrderBy(e => e.EntryStart))
            {
                decimal tage = entry.EntryDays == null ? 0m : entry.EntryDays.Where(d => d.DayDate.Year == YearNumber).Sum(d => d.DayMultiplier);
                if (lines.Length > 0)
                {
                    lines.AppendLine();
                }
                lines.Append(entry.EntryStart.ToShortDateString() + " - " + entry.EntryEnd.ToShortDateString() + ": " + tage.ToString("0.##"));
                if (!filter(entry))
                {
                    lines.Append(" (" + entry.ActualStatus + ")");
                }
            }
            return lines.ToString();
        }
    }
}
