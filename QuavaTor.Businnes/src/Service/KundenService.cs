/*
 * Passes customer queries straight to KundenDB: all customers, optionally only active ones, or a
 * single customer by id.
 */
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using System.Collections.Generic;

namespace QuavaTor.Businnes.Service
{
    public class KundenService
    {
        public static List<Kunde> GetAlleKunden(bool nurAktive)
        {
            return KundenDB.GetAlleKunden(nurAktive);
        }

        public static Kunde ErmittleKunde(ulong kundeId)
        {
            return KundenDB.GetKunde(kundeId);
        }
    }
}
