using System;
using System.Threading;
using Microsoft.Win32;

namespace Evrolor.Common
{
    /// <summary>
    /// The registry values of the suite's programs: where the time-tracking client, the InfoBoard
    /// and the merchandise management are installed (value InstallPath under
    /// HKLM\SOFTWARE\EvroLor Solutions\&lt;program&gt;), the settings of the old UM4 sync service
    /// and the culture the program last ran in.
    /// </summary>
    public static class RegistryService
    {
        private const string CompanyKey = @"SOFTWARE\EvroLor Solutions";
        private const string InstallPathValue = "InstallPath";
        private const string SyncServiceUM4Key = CompanyKey + @"\UM4SyncService";
        private const string QuavaTorKey = CompanyKey + @"\QuavaTor";

        /// <summary>
        /// The current time-tracking client (EvroLorZeiterfassung.exe).
        /// </summary>
        public static string GetZE_2_InstallPath()
        {
            return GetInstallPath("EvroLorZeiterfassung");
        }

        /// <summary>
        /// The older time-tracking client (Zeiterfassung.DesktopClient.exe).
        /// </summary>
        public static string GetZEInstallPath()
        {
            return GetInstallPath("Zeiterfassung");
        }

        public static string GetInfoBoard_InstallPath()
        {
            return GetInstallPath("InfoBoard");
        }

        public static string GetWawiInstallPath()
        {
            return GetInstallPath("Warenwirtschaft");
        }

        /// <summary>
        /// A value of the old UM4 sync service, or null when it is not there.
        /// </summary>
        public static string GetRegValue(string key)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(SyncServiceUM4Key))
            {
                return regKey?.GetValue(key)?.ToString();
            }
        }

        /// <summary>
        /// Removes the settings of the old UM4 sync service once they were taken over.
        /// </summary>
        public static void DeleteSyncServiceUM4RegValue()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SyncServiceUM4Key, false);
        }

        /// <summary>
        /// Stores the culture the program runs in for the current user.
        /// </summary>
        public static void writeCulture()
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(QuavaTorKey))
            {
                regKey.SetValue("Culture", Thread.CurrentThread.CurrentCulture.Name);
            }
        }

        private static string GetInstallPath(string program)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(CompanyKey + @"\" + program))
                {
                    return regKey?.GetValue(InstallPathValue)?.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
