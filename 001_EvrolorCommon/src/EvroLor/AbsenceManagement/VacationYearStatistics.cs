using System;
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

        public decimal LeaveRemaining { get; set; }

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
    }
}
