using System.Drawing;
using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// An organisational unit of the absence management: its colours, its Exchange calendar and
    /// how many of its members may be absent.
    /// </summary>
    public class AbsenceOrganisationalUnit : OrganisationalUnit
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public string ExchangeCalendar { get; set; }

        public int MaxAbsentPersons { get; set; }

        public int MinPresentPersons { get; set; }

        /// <summary>
        /// The level the logged-in user has in this unit (2 leader, 1 assistant, 0 member).
        /// </summary>
        public int OrgUnitLevelOfLoggedUser { get; set; }

        /// <summary>
        /// The work days of the unit (its own, else those of the unit above it).
        /// </summary>
        public WorkDayList WorkDays { get; set; } = new WorkDayList();

        /// <summary>
        /// The rights the unit gives its members.
        /// </summary>
        public AuthorisationList Authorisations { get; set; } = new AuthorisationList();

        /// <summary>
        /// The unit as the time tracking knows it (id and name).
        /// </summary>
        public static implicit operator Evrolor.Zeiterfassung.Data.OrganisationalUnit(AbsenceOrganisationalUnit unit)
        {
            if (unit == null)
            {
                return null;
            }
            return new Evrolor.Zeiterfassung.Data.OrganisationalUnit { ID = unit.ID, Name = unit.Name };
        }
    }
}
