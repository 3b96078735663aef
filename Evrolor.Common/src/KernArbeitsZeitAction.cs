using System;
using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// A row of TimeTableCore: a user's core-time status change at a point in time.
    /// </summary>
    public class KernArbeitsZeitAction
    {
        public const string COL_ID = "id";
        public const string COL_USER_ID = "userId";
        public const string COL_TIMESTAMP = "timeStamp";
        public const string COL_STATUS = "status";

        public ulong Id { get; set; }

        public ulong UserId { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        public KernArbeitsZeitStatus Status { get; set; }
    }
}
