using System.Collections.Generic;
using Evrolor.Zeiterfassung.Data;
using Evrolor.CommonDatabase;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// This passes requests for time types straight to ZeitTypDB.
    /// </summary>
    public class ZeitTypService
    {
		/// <summary>
		/// Ermittelt Details eines Zeittyps abhängig von der aktuellen Sprache
		/// </summary>
		public static ZeitTyp ErmittleZeittyp(int zeittypId, string locale)
        {
            return ZeitTypDB.ErmittleZeittypMitId(zeittypId, locale);
        }

        /// <summary>
        /// Ermittelt die zugelassenen Zeitypen für den aktuellen Mitarbeiter
        /// </summary>
        public static IEnumerable<TimeTableType> GetTimeTypes4ActUser()
        {
            return ZeitTypDB.GetTimeTypes4ActUser();
        }
        /// <summary>
        /// Ermittelt die zugelassenen Zeitypen für einen Mitarbeiter
        /// </summary>
        public static IEnumerable<TimeTableType> GetTimeTypes4User( ulong userId )
        {
            return ZeitTypDB.GetTimeTypes4User( userId );
        }
    }
}
