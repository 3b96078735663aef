using System;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A user who books time: the id, name and the period of employment (retirementDate is
    /// DateTime.MaxValue when none is set).
    /// </summary>
    public class LoginUser
    {
        public ulong UserId { get; set; }

        public string FullName { get; set; }

        public DateTime EntryDate { get; set; }

        public DateTime retirementDate { get; set; }
    }
}
