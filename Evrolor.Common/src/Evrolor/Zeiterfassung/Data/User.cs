using System;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A user as the time tracking sees it: id, names and organisational unit.
    /// </summary>
    public class User
    {
        /// <summary>
        /// The order employee lists are sorted in, for the whole program.
        /// </summary>
        public static MitarbeiterSortEnum globalSortBy { get; set; }

        public ulong ID { get; set; }

        public string FirstName { get; set; }

        public string SurName { get; set; }

        public string PersonnelNumber { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public OrganisationalUnit OrgUnit { get; set; }

        public int OrgUnitLevel { get; set; }

        public DateTime? RetirementDate { get; set; }

        public DateTime? EntryDate { get; set; }

        public string LoginName { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Hidden in the program (the absence user is not AppVisible).
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// First name and surname, e.g. "Anna Berg".
        /// </summary>
        public string FullName
        {
            get { return (FirstName + " " + SurName).Trim(); }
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
    }
}
