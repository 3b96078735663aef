/*
 * Keeps each setting in a static field behind a property whose setter passes through Set, so only
 * a value that differs from the stored one raises SomethingChanged; the fields are shared by the
 * whole process and keep their values until they are changed.
 */
namespace Evrolor.Common.Core.Zeiterfassung
{
    /// <summary>
    /// The local settings of the program's user (UserSettings.xml under the roaming AppData
    /// folder): language, auto login and display options. Every change marks the settings as
    /// changed until SavedSettings is called after they were loaded or written.
    /// </summary>
    public static class UserSettings
    {
        private static int lcid;
        /// <summary>
        /// Starts as null while the other strings start empty, so setting UILanguage to an empty
        /// string already counts as a change.
        /// </summary>
        private static string uiLanguage;
        private static int bearbeitenSpracheValue;
        private static int onloneEditLanguagWndValue;
        /// <summary>
        /// Starts at 1 rather than 0, so optionSwitchValue reads 1 before any value is set.
        /// </summary>
        private static int optionSwitch = 1;
        private static string clientSettingsProvider = string.Empty;
        private static bool autoLogin;
        private static bool loginAsWindowsUser;
        private static bool loginWithUserID;
        /// <summary>
        /// Starts at -1, so setting LoginUserID to 0 counts as a change.
        /// </summary>
        private static long loginUserID = -1L;
        private static string loginUserName = string.Empty;
        private static string loginPassword = string.Empty;
        private static bool skipStart;
        private static bool sortAscending;

        /// <summary>
        /// Only Set and SavedSettings change it; it stays true through further changes until
        /// SavedSettings resets it.
        /// </summary>
        public static bool SomethingChanged { get; private set; }

        public static void SavedSettings()
        {
            SomethingChanged = false;
        }

        private static void Set<T>(ref T field, T value)
        {
            // The static object.Equals treats two nulls as equal and compares strings and boxed
            // numbers by value, so setting LCID to 7 twice in a row can mark a change only on the
            // first call.
            if (!Equals(field, value))
            {
                field = value;
                SomethingChanged = true;
            }
        }

        public static int LCID { get { return lcid; } set { Set(ref lcid, value); } }

        public static string UILanguage { get { return uiLanguage; } set { Set(ref uiLanguage, value); } }

        public static int bearbeitenSprache { get { return bearbeitenSpracheValue; } set { Set(ref bearbeitenSpracheValue, value); } }

        public static int onloneEditLanguagWnd { get { return onloneEditLanguagWndValue; } set { Set(ref onloneEditLanguagWndValue, value); } }

        public static int optionSwitchValue { get { return optionSwitch; } set { Set(ref optionSwitch, value); } }

        public static string ClientSettingsProvider { get { return clientSettingsProvider; } set { Set(ref clientSettingsProvider, value); } }

        public static bool AutoLogin { get { return autoLogin; } set { Set(ref autoLogin, value); } }

        public static bool LoginAsWindowsUser { get { return loginAsWindowsUser; } set { Set(ref loginAsWindowsUser, value); } }

        public static bool LoginWithUserID { get { return loginWithUserID; } set { Set(ref loginWithUserID, value); } }

        public static long LoginUserID { get { return loginUserID; } set { Set(ref loginUserID, value); } }

        public static string LoginUserName { get { return loginUserName; } set { Set(ref loginUserName, value); } }

        public static string LoginPassword { get { return loginPassword; } set { Set(ref loginPassword, value); } }

        public static bool SkipStart { get { return skipStart; } set { Set(ref skipStart, value); } }

        public static bool SortAscending { get { return sortAscending; } set { Set(ref sortAscending, value); } }
    }
}
