using System;
using System.Linq;

namespace EvroLor.UserManagement
{
    /// <summary>
    /// A user of the user management: who it is, its unit and its rights.
    /// </summary>
    public class User
    {
        public ulong ID { get; set; }

        public string FirstName { get; set; }

        public string SurName { get; set; }

        public string Email { get; set; }

        public DateTime EntryDate { get; set; }

        public DateTime RetirementDate { get; set; }

        public string LoginName { get; set; }

        public string NTSID { get; set; }

        public DateTime Birthday { get; set; }

        /// <summary>
        /// False for a user that is hidden in the program.
        /// </summary>
        public bool AppVisible { get; set; }

        /// <summary>
        /// The user has no address on purpose (the employee window's "no e-mail" box); kept as
        /// the address "null".
        /// </summary>
        public bool EmailIstLeer { get; set; }

        /// <summary>
        /// The unit the user belongs to, with its level there, its kind of membership and its
        /// priority among the members.
        /// </summary>
        public OrganisationalUnit OrgUnit { get; set; }

        public int OrgUnitLevel { get; set; }

        public UnitUserType UserType { get; set; }

        public int Priority { get; set; }

        /// <summary>
        /// The rights granted to or withheld from the user.
        /// </summary>
        public AuthorisationList Authorisations { get; set; } = new AuthorisationList();

        /// <summary>
        /// First name and surname, e.g. "Anna Berg".
        /// </summary>
        public string UserFullName
        {
            get { return ((FirstName ?? "") + " " + (SurName ?? "")).Trim(); }
        }

        /// <summary>
        /// The name for lists: "Berg, Anna" with surnameFirst, else "Anna Berg".
        /// </summary>
        public string GetFormattedName(bool surnameFirst)
        {
            if (!surnameFirst)
            {
                return UserFullName;
            }
            return string.IsNullOrEmpty(FirstName) ? SurName : SurName + ", " + FirstName;
        }

        public User()
        {
        }

        public User(ulong id, string surName, string firstName)
        {
            ID = id;
            SurName = surName;
            FirstName = firstName;
        }

        /// <summary>
        /// Whether the user holds the right with that ID (UM4Right description) and it is
        /// allowed.
        /// </summary>
        public bool HasAuthorisation(string authorisationId)
        {
            return Authorisations != null && Authorisations.Any(a => a.ID == authorisationId && a.Allowed);
        }
    }
}
