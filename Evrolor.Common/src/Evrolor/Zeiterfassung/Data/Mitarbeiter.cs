using System;
using System.Collections.Generic;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// An employee: the time-tracking user together with its absence-management user (AbsUser),
    /// its settings and the client data of its last login. An instance also serves as the
    /// comparer that sorts employees in the global sort order.
    /// </summary>
    public class Mitarbeiter : ZeiterfassungUser, IKontext, IComparer<Mitarbeiter>
    {
        public ulong KtxId { get; set; }

        public KontextTyp KtxTyp { get; set; } = KontextTyp.Mitarbeiter;

        public AbsenceUser AbsUser { get; set; }

        public MitarbeiterEinstellungen Einstellungen { get; set; }

        /// <summary>
        /// The ID of the stored picture of the employee (0: none).
        /// </summary>
        public ulong BildId { get; set; }

        /// <summary>
        /// The group the employee's deputies come from (null: single deputies).
        /// </summary>
        public EvroLor.Utils.StellvertreterGruppe StellvertreterGruppe { get; set; }

        public List<EvroLor.Utils.Property.Property> ListProperty { get; set; }

        /// <summary>
        /// Set on the copy that stands for the employee in a unit it is assigned to as alias.
        /// </summary>
        public bool IsAlias { get; set; }

        public bool LoggedUserIsLeadeOrAsistent { get; set; }

        public bool IstHistorischeArbeitszeitAktiv { get; set; }

        public bool IstMaxArbeitsZeitAktiv { get; set; }

        public bool IstUrlaubsTeilAbzugAktiv { get; set; }

        public string clientVersion { get; set; }

        public string ZEVersion { get; set; }

        public string lastLogIn { get; set; }

        public string lastIP { get; set; }

        public string lastHostName { get; set; }

        /// <summary>
        /// Surname first, e.g. "Berg, Anna", for lists sorted by surname.
        /// </summary>
        public string FullName2
        {
            get { return String.IsNullOrEmpty(FirstName) ? SurName : SurName + ", " + FirstName; }
        }

        public string OrgUnitName
        {
            get { return OrgUnit != null ? OrgUnit.Name : null; }
        }

        /// <summary>
        /// The departments the employee belongs to: the unit of this instance (an alias copy
        /// stands for its own unit).
        /// </summary>
        public List<OrganisationalUnit> Abteilungen
        {
            get
            {
                List<OrganisationalUnit> result = new List<OrganisationalUnit>();
                if (OrgUnit != null)
                {
                    result.Add(OrgUnit);
                }
                return result;
            }
        }

        public Mitarbeiter()
        {
        }

        /// <summary>
        /// The employee of a user; login name, e-mail and gender come along when the user is a
        /// time-tracking user.
        /// </summary>
        public Mitarbeiter(User user)
        {
            ID = user.ID;
            KtxId = user.ID;
            FirstName = user.FirstName;
            SurName = user.SurName;
            IsActive = user.IsActive;
            IsDeleted = user.IsDeleted;
            OrgUnit = user.OrgUnit;
            OrgUnitLevel = user.OrgUnitLevel;
            RetirementDate = user.RetirementDate;
            PersonnelNumber = user.PersonnelNumber;
            EntryDate = user.EntryDate;
            IsHidden = user.IsHidden;
            ZeiterfassungUser zeUser = user as ZeiterfassungUser;
            if (zeUser != null)
            {
                LoginName = zeUser.LoginName;
                Email = zeUser.Email;
                Gender = zeUser.Gender;
            }
        }

        /// <summary>
        /// Copies the employee; the referenced objects (AbsUser, settings, unit) are shared.
        /// </summary>
        public Mitarbeiter(Mitarbeiter mitarbeiter) : this((User)mitarbeiter)
        {
            KtxId = mitarbeiter.KtxId;
            KtxTyp = mitarbeiter.KtxTyp;
            AbsUser = mitarbeiter.AbsUser;
            Einstellungen = mitarbeiter.Einstellungen;
            ListProperty = mitarbeiter.ListProperty;
            IsAlias = mitarbeiter.IsAlias;
            LoggedUserIsLeadeOrAsistent = mitarbeiter.LoggedUserIsLeadeOrAsistent;
            IstHistorischeArbeitszeitAktiv = mitarbeiter.IstHistorischeArbeitszeitAktiv;
            IstMaxArbeitsZeitAktiv = mitarbeiter.IstMaxArbeitsZeitAktiv;
            IstUrlaubsTeilAbzugAktiv = mitarbeiter.IstUrlaubsTeilAbzugAktiv;
            clientVersion = mitarbeiter.clientVersion;
            ZEVersion = mitarbeiter.ZEVersion;
            lastLogIn = mitarbeiter.lastLogIn;
            lastIP = mitarbeiter.lastIP;
            lastHostName = mitarbeiter.lastHostName;
        }

        /// <summary>
        /// Builds the employee from its absence-management user, mapping the fields as the
        /// conversion to ZeiterfassungUser does (Visible false = deleted, AppVisible false =
        /// hidden), and keeps the user as AbsUser.
        /// </summary>
        public Mitarbeiter(AbsenceUser user)
        {
            AbsUser = user;
            ID = user.ID;
            KtxId = user.ID;
            FirstName = user.FirstName;
            SurName = user.SurName;
            if (user.OrgUnit != null)
            {
                OrgUnit = new OrganisationalUnit { ID = user.OrgUnit.ID, Name = user.OrgUnit.Name };
            }
            PersonnelNumber = user.PersonalNumber;
            Email = user.Email;
            EntryDate = user.EntryDate;
            RetirementDate = user.RetirementDate;
            IsDeleted = !user.Visible;
            IsHidden = !user.AppVisible;
            LoginName = user.LoginName;
            Gender = user.Gender;
            IsActive = user.IsActive;
            OrgUnitLevel = user.OrgUnitLevel;
            IstUrlaubsTeilAbzugAktiv = user.IstUrlaubsTeilAbzugAktiv;
        }

        /// <summary>
        /// Orders two employees as the employee lists are ordered for User.globalSortBy: by first
        /// name, by personnel number or by unit level (MitarbeiterLevel highest first, Hierarchy
        /// lowest first, then surname); any other order sorts by surname, then first name.
        /// </summary>
        public int Compare(Mitarbeiter x, Mitarbeiter y)
        {
            int result;
            switch (globalSortBy)
            {
                case MitarbeiterSortEnum.Name:
                case MitarbeiterSortEnum.Firstname:
                    result = VergleicheText(x.FirstName, y.FirstName);
                    return result != 0 ? result : VergleicheText(x.SurName, y.SurName);
                case MitarbeiterSortEnum.PRS:
                case MitarbeiterSortEnum.PersonalNumber:
                    return VergleicheText(x.PersonnelNumber, y.PersonnelNumber);
                case MitarbeiterSortEnum.MitarbeiterLevel:
                    result = y.OrgUnitLevel.CompareTo(x.OrgUnitLevel);
                    return result != 0 ? result : VergleicheText(x.SurName, y.SurName);
                case MitarbeiterSortEnum.Hierarchy:
                    result = x.OrgUnitLevel.CompareTo(y.OrgUnitLevel);
                    return result != 0 ? result : VergleicheText(x.SurName, y.SurName);
                default:
                    result = VergleicheText(x.SurName, y.SurName);
                    return result != 0 ? result : VergleicheText(x.FirstName, y.FirstName);
            }
        }

        private static int VergleicheText(string a, string b)
        {
            return String.Compare(a, b, StringComparison.CurrentCulture);
        }
    }
}
