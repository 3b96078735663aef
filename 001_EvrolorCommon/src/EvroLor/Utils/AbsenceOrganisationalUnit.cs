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
        /// The level the logged-in user has in this unit (1 leader, 2 assistant).
        /// </summary>
        public int OrgUnitLevelOfLoggedUser { get; set; }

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
