/*
 * Holds one saved row of the annual leave table together with the backup it belongs to, as plain
 * values with no logic. Nullable members can be without a value, unlike vacationLimitInDays and
 * carriedLeaveIsModified, which always carry one.
 */
using System;

namespace Evrolor.Common
{
    /// <summary>
    /// One row of the annual leave table (VacationLimit) as kept in a backup.
    /// </summary>
    public class AnnualLeaveBackup
    {
        public int backupId { get; set; }
        public ulong userId { get; set; }
        public int vacationYear { get; set; }
        public float vacationLimitInDays { get; set; }
        public DateTime? vacationExpiryDate { get; set; }
        public float? leaveOfPrevYear { get; set; }
        public float? overTimeLeaveOfPrevYear { get; set; }
        public float? leavePaid { get; set; }
        public float? extraLeave { get; set; }
        public float? zusatzurlaub { get; set; }
        public bool? imported { get; set; }
        public string extraLeaveComment { get; set; }
        public string notes { get; set; }
        public int? manuallySet { get; set; }
        public ulong? setByUserID { get; set; }
        public float? leavePaidBeforeExpiry { get; set; }
        public bool carriedLeaveIsModified { get; set; }
    }
}
