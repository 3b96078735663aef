using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A saved copy of the leave figures: when, by whom, and why.
    /// </summary>
    public class AnnualLeaveBackupListItem
    {
        public int backupId { get; set; }

        public DateTime timeStamp { get; set; }

        public ulong createdUserID { get; set; }

        public string comment { get; set; }
    }
}
