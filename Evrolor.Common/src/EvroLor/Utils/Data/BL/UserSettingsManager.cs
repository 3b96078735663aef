using System.Collections.Generic;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// The process-wide cache of loaded user settings, by user id and setting name.
    /// </summary>
    public static class UserSettingsManager
    {
        private static readonly Dictionary<ulong, Dictionary<string, string>> settings = new Dictionary<ulong, Dictionary<string, string>>();

        /// <summary>
        /// Empties the cache.
        /// </summary>
        public static void Reset()
        {
            lock (settings)
            {
                settings.Clear();
            }
        }
    }
}
