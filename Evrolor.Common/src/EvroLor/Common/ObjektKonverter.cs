using System;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;

namespace EvroLor.Common
{
    /// <summary>
    /// Conversions between the users of the absence management and those of the time tracking.
    /// </summary>
    public static class ObjektKonverter
    {
        /// <summary>
        /// The time-tracking user of an absence-management user (null for null), with the fields
        /// mapped as for the employee: Visible false = deleted, AppVisible false = hidden.
        /// </summary>
        public static Benutzer BenutzerAusOldAbsenceUser(AbsenceUser user)
        {
            if (user == null)
            {
                return null;
            }
            Benutzer benutzer = new Benutzer();
            benutzer.ID = user.ID;
            benutzer.FirstName = user.FirstName;
            benutzer.SurName = user.SurName;
            if (user.OrgUnit != null)
            {
                benutzer.OrgUnit = new OrganisationalUnit { ID = user.OrgUnit.ID, Name = user.OrgUnit.Name };
            }
            benutzer.OrgUnitLevel = user.OrgUnitLevel;
            benutzer.PersonnelNumber = user.PersonalNumber;
            benutzer.Email = user.Email;
            benutzer.EntryDate = user.EntryDate;
            benutzer.RetirementDate = user.RetirementDate;
            benutzer.IsDeleted = !user.Visible;
            benutzer.IsHidden = !user.AppVisible;
            benutzer.LoginName = user.LoginName;
            benutzer.Gender = user.Gender;
            benutzer.IsActive = user.IsActive;
            return benutzer;
        }

        /// <summary>
        /// An absence-management user with the data the employee itself holds (no work days,
        /// deputies or leave figures), the reverse of the mapping above.
        /// </summary>
        public static AbsenceUser LightAbsenceUserAusMitarbeiter(Mitarbeiter mitarbeiter)
        {
            if (mitarbeiter == null)
            {
                return null;
            }
            AbsenceUser user = new AbsenceUser();
            user.ID = mitarbeiter.ID;
            user.FirstName = mitarbeiter.FirstName;
            user.SurName = mitarbeiter.SurName;
            if (mitarbeiter.OrgUnit != null)
            {
                user.OrgUnit = new AbsenceOrganisationalUnit { ID = mitarbeiter.OrgUnit.ID, Name = mitarbeiter.OrgUnit.Name };
            }
            user.OrgUnitLevel = mitarbeiter.OrgUnitLevel;
            user.PersonalNumber = mitarbeiter.PersonnelNumber;
            user.Email = mitarbeiter.Email;
            user.EntryDate = mitarbeiter.EntryDate ?? DateTime.MinValue;
            user.RetirementDate = mitarbeiter.RetirementDate ?? DateTime.MinValue;
            user.Visible = !mitarbeiter.IsDeleted;
            user.AppVisible = !mitarbeiter.IsHidden;
            user.LoginName = mitarbeiter.LoginName;
            user.Gender = mitarbeiter.Gender;
            user.IsActive = mitarbeiter.IsActive;
            return user;
        }

        /// <summary>
        /// The time-tracking copy (id and name) of an organisational unit; null for null.
        /// </summary>
        public static Evrolor.Zeiterfassung.Data.OrganisationalUnit OrganisationalUnit2ZEOrgUnit(EvroLor.UserManagement.OrganisationalUnit unit)
        {
            if (unit == null)
            {
                return null;
            }
            return new Evrolor.Zeiterfassung.Data.OrganisationalUnit { ID = unit.ID, Name = unit.Name };
        }
    }
}
