using System;

namespace EvroLor.AbsenceManagement
{
    public static class AbsenceManagementUtil
    {
        /// <summary>
        /// The first moment of the year (1 January, 00:00).
        /// </summary>
        public static DateTime StartOfYear(int year)
        {
            return new DateTime(year, 1, 1);
        }

        /// <summary>
        /// The last millisecond of the year (31 December, 23:59:59.999).
        /// </summary>
        public static DateTime EndOfYear(int year)
        {
            return new DateTime(year, 1, 1).AddYears(1).AddMilliseconds(-1);
        }
    }
}
