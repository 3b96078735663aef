using Microsoft.Win32;

namespace Evrolor.Common
{
    /// <summary>
    /// The program's entry in the autostart of the current user
    /// (HKCU\Software\Microsoft\Windows\CurrentVersion\Run).
    /// </summary>
    public static class RegistryUtil
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Whether the autostart holds a value of that name.
        /// </summary>
        public static bool HasValue(string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                return key != null && key.GetValue(valueName) != null;
            }
        }

        /// <summary>
        /// Starts the program at the given path with the user's logon.
        /// </summary>
        public static void AddToAutostart(string programPath, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(valueName, "\"" + programPath + "\"");
            }
        }

        public static void DeleteAutostartKey(string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                if (key != null)
                {
                    key.DeleteValue(valueName, false);
                }
            }
        }
    }
}
