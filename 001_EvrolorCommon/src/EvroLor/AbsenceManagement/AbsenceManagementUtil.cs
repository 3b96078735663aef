using System;

namespace EvroLor.AbsenceManagement
{
    public static class AbsenceManagementUtil
    {
        /// <summary>
        /// The last millisecond of the year (31 December, 23:59:59.999).
        /// </summary>
        public static DateTime EndOfYear(int year)
        {
            return new DateTime(year, 1, 1).AddYears(1).AddMilliseconds(-1);
        }
    }
}
