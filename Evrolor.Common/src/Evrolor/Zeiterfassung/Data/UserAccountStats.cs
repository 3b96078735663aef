using System;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The time account of a user as it stands now: the working-time balance accumulated up to
    /// today (overtime positive, undertime negative).
    /// </summary>
    public class UserAccountStats
    {
        public TimeSpan AccumulatedWorkTimeBalance { get; set; }
    }
}
