using System.Reflection;
using EvroLor.AbsenceManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// The leave figures of a user's year as the program shows them, and whether the year is
    /// locked against changes.
    /// </summary>
    public class VacationYearStatisticsVM : VacationYearStatistics
    {
        public bool IsLockedYear { get; set; }

        /// <summary>
        /// A copy of all the figures of the statistics.
        /// </summary>
        public VacationYearStatisticsVM(VacationYearStatistics statistics)
        {
            foreach (PropertyInfo property in typeof(VacationYearStatistics).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(statistics));
                }
            }
        }
    }
}
