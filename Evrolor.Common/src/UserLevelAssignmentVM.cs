using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// A leader or assistant shown for a unit: the user, the unit the assignment was made in
    /// (ZugewiesenAbteilungId, with its name) and the priority. An assignment made in another
    /// unit than the one shown is inherited.
    /// </summary>
    public class UserLevelAssignmentVM
    {
        public AbsenceUser User { get; }

        public int ZugewiesenAbteilungId { get; }

        public string ZugewiesenAbteilungName { get; }

        public int AngezeigteAbteilungId { get; }

        public int Priority { get; set; }

        public bool IsChanged { get; set; }

        public bool IsInherited
        {
            get { return ZugewiesenAbteilungId != AngezeigteAbteilungId; }
        }

        /// <summary>
        /// A user newly assigned to the unit that is shown.
        /// </summary>
        public UserLevelAssignmentVM(AbsenceUser user, EvroLor.UserManagement.OrganisationalUnit unit)
            : this(user, unit.ID, unit.Name, unit.ID)
        {
        }

        public UserLevelAssignmentVM(AbsenceUser user, int zugewiesenAbteilungId, string zugewiesenAbteilungName, int angezeigteAbteilungId)
        {
            User = user;
            ZugewiesenAbteilungId = zugewiesenAbteilungId;
            ZugewiesenAbteilungName = zugewiesenAbteilungName;
            AngezeigteAbteilungId = angezeigteAbteilungId;
            Priority = user.Priority;
        }
    }
}
