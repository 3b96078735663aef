using System.Collections.Generic;
using System.Linq;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.CommonDatabase;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic
{
    /// <summary>
    /// The time-tracking logic's connection to the database and the user management, and the
    /// rights it checks for the logged-in user. The password-less administrator (user 0) may
    /// everything. Time stamps and payments of a user may be seen by the user and by the leaders
    /// and assistants of the user's units; changing them needs a right on top.
    /// </summary>
    public abstract class AbstractBusinessFacade
    {
        /// <summary>
        /// The time-tracking rights beyond those of the user management, as they are granted to
        /// a user like any other right.
        /// </summary>
        public const string RechtMonatsabschluss = "ZE_MONATABSCHLUSS_CANN";

        public const string RechtZeitstempelBearbeiten = "ZE_ZEITSTEMPEL_BEARBEITEN";

        private static readonly string[,] ExtraRechte =
        {
            { RechtMonatsabschluss, "Monatsabschluss durchführen" },
            { RechtZeitstempelBearbeiten, "Zeitstempel der Mitarbeiter bearbeiten" }
        };

        public string ConnectionString { get; set; }

        /// <summary>
        /// The user and absence manager (the same instance SingletoneUM holds).
        /// </summary>
        public AbsenceManager UM4Manager { get; set; }

        /// <summary>
        /// The user logged in through the manager the program set (user 0 before a login).
        /// </summary>
        protected AbsenceUser AngemeldeterBenutzer
        {
            get { return (UM4Manager ?? SingletoneUM.Instance.am).LoggedUser; }
        }

        protected bool IstAdministrator
        {
            get { return AngemeldeterBenutzer.ID == 0; }
        }

        public bool Hat_ZE_Recht(string recht)
        {
            return IstAdministrator || AngemeldeterBenutzer.HasAuthorisation(recht);
        }

        /// <summary>
        /// The time-tracking rights beyond those of the user management.
        /// </summary>
        public List<AuthorisationVM> GetAuthorisationExtraList()
        {
            List<AuthorisationVM> result = new List<AuthorisationVM>();
            for (int i = 0; i < ExtraRechte.GetLength(0); i++)
            {
                result.Add(new AuthorisationVM(ExtraRechte[i, 0], ExtraRechte[i, 1]) { RightTyp = 1 });
            }
            return result;
        }

        /// <summary>
        /// The time-tracking rights the user has been granted.
        /// </summary>
        public List<AuthorisationVM> GetUserAuthorisationExtra(ulong userId)
        {
            AbsenceUser user = MitarbeiterDB.GetUser(userId);
            return GetAuthorisationExtraList().Where(r => userId == 0 || (user != null && user.HasAuthorisation(r.ID)))
                .Select(r => new AuthorisationVM(r.ID, r.Description, true) { RightTyp = 1 })
                .ToList();
        }

        public bool LoggedUserMayAdminProjects()
        {
            return IstAdministrator || RechteDB.HatRecht(UM4Right.ADMINISTRATE_PROJECTS);
        }

        public bool LoggedUserMayViewTimeStampsOfUser(ulong userId)
        {
            return IstAdministrator || userId == AngemeldeterBenutzer.ID || IstUntergebener(userId);
        }

        public bool ZE_MayEditUserTimestamps(ulong userId)
        {
            return IstAdministrator || (Hat_ZE_Recht(RechtZeitstempelBearbeiten) && IstUntergebener(userId));
        }

        public bool LoggedUserMayViewUserZahlungs(ulong userId)
        {
            return LoggedUserMayViewTimeStampsOfUser(userId) || LoggedUserMayEditUserZahlungs(userId);
        }

        /// <summary>
        /// Payments of all users with ZE_Edit_All_Overtime_Entrys, of the users of the own units
        /// with ZE_Edit_Overtime_Entrys_From_Organizations, the own with ZE_Edit_Own_Overtime_Entrys.
        /// </summary>
        public bool LoggedUserMayEditUserZahlungs(ulong userId)
        {
            if (IstAdministrator || RechteDB.HatRecht(UM4Right.ZE_Edit_All_Overtime_Entrys))
            {
                return true;
            }
            if (userId == AngemeldeterBenutzer.ID)
            {
                return RechteDB.HatRecht(UM4Right.ZE_Edit_Own_Overtime_Entrys);
            }
            return RechteDB.HatRecht(UM4Right.ZE_Edit_Overtime_Entrys_From_Organizations) && IstUntergebener(userId);
        }

        /// <summary>
        /// Whether the user belongs to a unit the logged-in user leads or assists (or one below).
        /// </summary>
        protected bool IstUntergebener(ulong userId)
        {
            return MitarbeiterDB.GetSubordinateUsersForUser(AngemeldeterBenutzer.ID, false).Any(u => u.ID == userId);
        }
    }
}
