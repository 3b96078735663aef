/*
 * Holds the fixed starting values for display and synchronisation settings as static readonly
 * fields. Most are switches for the UM4 view. One is a local label switch, and three are
 * suite-level settings for entry sync and the group-entry dialog. Because these are static
 * readonly rather than const, other assemblies read them at run time instead of copying them in at
 * compile time.
 */
namespace QuavaTor.Core
{
    public static class DefaultValues
	{
        #region property um4        
        /// <summary>
        /// Of the fourteen UM4 switches, only projects, day detection and separation, labels and
        /// the employee information panel start on; the other ten start off.
        /// </summary>
        public static readonly bool UM4_ShowSubstitutions = false;        
        public static readonly bool UM4_ShowDisaprovedEntries = false;
        public static readonly bool UM4_ShowCanceledEntries = false;
        public static readonly bool UM4_ShowProjects = true;
        public static readonly bool UM4_DetectDayOfEntryAndSeparation = true;
        public static readonly bool UM4_DisplayPersonalNumbers = false;
        public static readonly bool UM4_ShowCommentMarkers = false;
        public static readonly bool UM4_ShowTimelineOnly = false;
        public static readonly bool UM4_ShowSelectedYearOnly = false;
        public static readonly bool UM4_ShowLabels = true;
        public static readonly bool UM4_ShowAvailability = false;
        public static readonly bool UM4_ShowFullOrgUnitPath = false;
        public static readonly bool UM4_ShowDeactivatedUsers = false;
        public static readonly bool UM4_ShowMitarbeiterInformationenenPanel = true;


        public static readonly bool LocalEinstellungen_ShowEntryLabels = true;

        /// <summary>
        /// This is the only integer among the defaults, and no unit is given for it here.
        /// </summary>
        public static readonly int Suite_SynchronizingEntriesInterval = 60;

        public static readonly bool Suite_IsEntrySuncActivated = true;

        public static readonly bool Suite_QuickNewGroupEntryDialog = true;



        #endregion property um4

    }    
}
