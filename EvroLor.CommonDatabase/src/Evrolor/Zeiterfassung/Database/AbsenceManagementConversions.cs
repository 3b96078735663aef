using EvroLor.Utils;
using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Zeiterfassung.Database
{
    /// <summary>
    /// The conversion of an absence-management user as the time tracking names it; the mapping
    /// itself is the one of Evrolor.CommonDatabase.Core.AbsenceManagementConversions.
    /// </summary>
    public static class AbsenceManagementConversions
    {
        public static User ToZeiterfassungUser(AbsenceUser umUser)
        {
            return Evrolor.CommonDatabase.Core.AbsenceManagementConversions.ToZeiterfassungUser(umUser);
        }
    }
}
