/*
 * Checks a Windows account name and password through the native LogonUser call and turns the token
 * it returns into a WindowsIdentity, closing the native handle itself so callers only hold the
 * managed object.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace EvroLor.Utils
{
    public static class ActiveDirectoryUtil
    {
        /// <summary>
        /// A network logon only checks the credentials, without opening an interactive session.
        /// </summary>
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Logs the account ("DOMAIN\user", "user@domain" or "user") on to Windows with the
        /// password and returns its identity, or null when the logon fails or Windows logon is
        /// not available.
        /// </summary>
        public static WindowsIdentity PerformAdLogin(string name, string password)
        {
            string domain = null;
            string user = name;
            // Splits at the first backslash: "CORP\anna" gives domain "CORP" and user "anna"; any
            // other name goes through whole with a null domain.
            int backslash = name.IndexOf('\\');
            if (backslash >= 0)
            {
                domain = name.Substring(0, backslash);
                user = name.Substring(backslash + 1);
            }
            IntPtr token;
            try
            {
                if (!LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
                {
                    return null;
                }
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // The native library or entry point is missing, e.g. off Windows; the caller gets
                // the same null as for a failed logon.
                return null;
            }
            try
            {
                return new WindowsIdentity(token);
            }
            finally
            {
                // Runs even when the identity cannot be built; the WindowsIdentity keeps its own
                // copy of the token.
                CloseHandle(token);
            }
        }
    }
}
