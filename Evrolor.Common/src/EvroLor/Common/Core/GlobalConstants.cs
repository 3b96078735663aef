using System;

namespace EvroLor.Common.Core
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Milliseconds after which a database method is logged as too slow.
        /// </summary>
        public const int ARBEITSZEIT_SQL_METHODE = 1000;

        /// <summary>
        /// The entry date a user without one is taken to have (1 January 1900, the date the
        /// reports show for a missing date).
        /// </summary>
        public static readonly DateTime DEFAULT_USER_ENTRY_DATE = new DateTime(1900, 1, 1);

        // LCID of the program's default language de-DE (the language file used when the system language has none).
        public const int DEFAULT_LANGUAGE_LCDI = 1031;
    }
}
