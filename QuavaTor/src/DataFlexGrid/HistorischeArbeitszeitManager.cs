using System;
using System.Collections.Generic;
using EvroLor.Utils;
using QuavaTor.Businnes;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Which days are work days of an employee by the working times valid on each day (the
    /// historic working-time definitions). While the planner grid fills its cache for many
    /// rows, the answers are kept in a local cache (FillLocalCache ... FRemoveLocalCache), so
    /// an employee shown in several rows is asked for once.
    /// </summary>
    public static class HistorischeArbeitszeitManager
    {
        private static readonly Dictionary<Tuple<ulong, DateTime>, bool> localCache = new Dictionary<Tuple<ulong, DateTime>, bool>();

        /// <summary>
        /// Whether the answers are taken from and kept in the local cache.
        /// </summary>
        public static bool WorkWithLocalCache { get; set; }

        /// <summary>
        /// Starts a fresh local cache.
        /// </summary>
        public static void FillLocalCache()
        {
            localCache.Clear();
        }

        /// <summary>
        /// Drops the local cache.
        /// </summary>
        public static void FRemoveLocalCache()
        {
            localCache.Clear();
        }

        /// <summary>
        /// For each day from startDate up to endDate (not included): whether it is a work day of
        /// the user. A day the working times leave open counts as no work day.
        /// </summary>
        public static Dictionary<DateTime, bool> GetIsUserWorkDayInPeriod(AbsenceUser user, DateTime startDate, DateTime endDate)
        {
            Dictionary<DateTime, bool> result = new Dictionary<DateTime, bool>();
            for (DateTime day = startDate.Date; day < endDate; day = day.AddDays(1))
            {
                result[day] = IsUserWorkDay(user.ID, day);
            }
            return result;
        }

        private static bool IsUserWorkDay(ulong userId, DateTime day)
        {
            Tuple<ulong, DateTime> key = Tuple.Create(userId, day);
            bool isWorkDay;
            if (WorkWithLocalCache && localCache.TryGetValue(key, out isWorkDay))
            {
                return isWorkDay;
            }
            isWorkDay = Facade.Instance.GetIsUserWorkDay(userId, day) == true;
            if (WorkWithLocalCache)
            {
                localCache[key] = isWorkDay;
            }
            return isWorkDay;
        }
    }
}
