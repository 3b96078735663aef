/*
 * Static facade over the shift data layer. Most methods hand their arguments straight to SchichtDB
 * or GruppeKontextDB and return the result unchanged. The logic it adds is a day-validity check,
 * which combines a shift's validity window with a repeating offset cycle. It also runs an
 * in-memory search that loads shifts, fills in group name and employee count from Facade.Instance,
 * and filters them against search criteria. Its employee lookups walk shifts to their groups and
 * collect each employee once by ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.Common.Core;
using Evrolor.Suite.Core;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;
namespace QuavaTor.Businnes.Service
{
    public class SchichtService 
    {
        public static ObservableCollection<Zeitprofil> ErmittleNichtZugeordneteZeitprofile(ulong gruppenId)
        {
            return SchichtDB.ErmittleNichtZugeordneteZeitprofile(gruppenId);
        }

        public static Schicht ErmittleSchicht(ulong schichtId)
        {
            return SchichtDB.ErmittleSchicht(schichtId);
        }  
        
        public static ObservableCollection<Schicht> SchichtenErmitteln(ulong gruppenId)
        {
            return SchichtDB.SchichtenErmitteln(gruppenId);
        }

        /// <summary>
        /// Deprecated use SchichtErstellen
        /// </summary>
        /// <returns></returns>
        public static List<ulong> SchichtenErstellen(ulong gruppenId, ObservableCollection<Zeitprofil> zeitprofile, DateTimeOffset von, DateTimeOffset? bis, bool aktiv, 
            int? vFarbe, int? hFarbe, int versatzAmEnde, int prioritaet)
        {
            return SchichtDB.SchichtenErstellen(gruppenId, zeitprofile, von, bis, aktiv, vFarbe, hFarbe, versatzAmEnde, prioritaet);
        }

        public static ulong SchichtErstellen(ulong gruppenId, Zeitprofil zeitprofil, DateTimeOffset von, DateTimeOffset? bis, bool aktiv,
            int? vFarbe, int? hFarbe, int versatzAmEnde, int prioritaet)
        {
            // The data layer returns a list of new IDs; only its first element is passed on, and 0
            // is returned when the list is empty.
            List<ulong> list = SchichtDB.SchichtErstellen(gruppenId, zeitprofil, von, bis, aktiv, vFarbe, hFarbe, versatzAmEnde, prioritaet);
            ulong result = 0;
            if (list.Count > 0)
            {
                result = list[0];
            }
            return result;
        }

        public static bool SchichtenLoeschen(ObservableCollection<Schicht> schichten)
        {
            return SchichtDB.SchichtenLoeschen(schichten);
        }

        public static bool SchichtLoeschen(Schicht schicht)
        {
            return SchichtDB.SchichtLoeschen(schicht);
        }

        public static bool SchichtLoeschen(ulong schichtId)
        {
            return SchichtDB.SchichtLoeschen(schichtId);
        }



        /// <summary>
        /// Diese Methode ändert nur die Schicht. Millionen andere Aufgaben liegen beim aufrufenden Code.
        /// Es wird jedoch geprüft, ob die neuen Schichtdaten gültig sind.
        /// </summary>
        public static bool SchichtAendern(Schicht schicht)
        {
            return SchichtDB.SchichtAendern(schicht);
        }

        /// <summary>
        /// Ermittelt alle Schichten passend zum übergebenem Zeitprofil im Monat/Jahr des Zeitprofils
        /// </summary>
        /// <param name="zp"></param>
        /// <returns></returns>
        public static ObservableCollection<Schicht> SchichtenDesZeitprofilsErmitteln(Zeitprofil zp)
        {
            return SchichtDB.SchichtenDesZeitprofilsErmitteln(zp);       
        }

        /// <summary>
        /// Prüft ob die übergebene Schicht in den übergebenen Tag fällt. Es wird geprüft ob das Datum am tag
        /// zwischen Schicht.GueltigVon bis Schicht.GueltigBis liegt. Des Weiteren werden Schichtversätze berechnet
        /// und ist der Tag im Schichtversatz MOD true = false
        /// </summary>
        /// <param name="schicht"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IstSchichtGueltigAmTag(Schicht schicht, DateTime tag)
        {
            // Both bounds compare the date part of GueltigVon and GueltigBis with tag, so tag is
            // expected at midnight; with a time part, the GueltigBis day itself fails the upper
            // bound. A day inside the window is still rejected when it falls in the offset part of
            // the cycle.
            bool ret = false;
            if(schicht.GueltigBis != null)
            {
                if(schicht.GueltigVon.Date <= tag && schicht.GueltigBis.Value.Date >= tag)
                    ret = !IstTagImSchichtVersatz(schicht, tag);
            }
            else
            {
                // Without GueltigBis the shift is open-ended and only the start bound applies.
                if (schicht.GueltigVon.Date <= tag)
                    ret = !IstTagImSchichtVersatz(schicht, tag);
            }
            return ret;
        }

        /// <summary>
        /// Treats the shift as a repeating cycle of 7 working days followed by VersatzAmEnde offset
        /// days, counted from GueltigVon, and returns true for days in the offset part; with
        /// VersatzAmEnde 0 or less no day is an offset day.
        /// </summary>
        private static bool IstTagImSchichtVersatz(Schicht schicht, DateTime tag)
        {
            bool ret = false;
            if (schicht.VersatzAmEnde > 0)
            {
                // tag is given GueltigVon's offset so the difference is taken in the shift's own
                // offset, and TotalDays is then cut to whole days.
                TimeSpan diff = new DateTimeOffset(DateTime.SpecifyKind(tag, DateTimeKind.Unspecified), schicht.GueltigVon.Offset) - schicht.GueltigVon;
                // Example: VersatzAmEnde 3 gives a 10-day cycle; 8 days after GueltigVon m is 8,
                // an offset day, while 12 days after it m is 2, a working day.
                int m = ((int)diff.TotalDays) % (schicht.VersatzAmEnde + 7);
                if (m < 7 || m == schicht.VersatzAmEnde + 7)
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Loads every shift, including deleted ones when auchGeloeschte is set, and keeps those
        /// passing each filter in turn; GruppeName, and for shifts reaching the count check
        /// GruppeAnzahlMitarbeiter, are written onto the loaded shift objects.
        /// </summary>
        internal static ObservableCollection<Schicht> SchichtenErmitteln(SchichtSuchkriterien sk, bool auchGeloeschte)
        {
            ObservableCollection<Schicht> schichten = new ObservableCollection<Schicht>();
            ObservableCollection<Schicht> tmpSchichten = SchichtDB.SchichtenErmitteln(auchGeloeschte);
            foreach (Schicht schicht in tmpSchichten)
            {
                // überprüfen der jeweiligen zeit
                bool goAhead = false;
                schicht.GruppeName = Facade.Instance.GetGruppe(schicht.GruppeId).Bezeichnung;
                // With NurInBezeichnung only the group name is searched; otherwise a match in
                // shift name, comment or group name is enough.
                if (sk.NurInBezeichnung)
                {
                    if (schicht.GruppeName.Contains(sk.Text))
                        goAhead = true;
                }
                else
                {
                    if (schicht.Bezeichnung.Contains(sk.Text) || schicht.Kommentar.Contains(sk.Text) || schicht.GruppeName.Contains(sk.Text))
                        goAhead = true;
                }

                // A shift starting before VonGueltig or ending after BisGueltig is dropped; a
                // shift without GueltigBis makes the lifted comparison false and so passes the end
                // check.
                if (goAhead && sk.VonGueltig != null && ((DateTimeOffset?)sk.VonGueltig) > schicht.GueltigVon)
                    goAhead = false;
                if (goAhead && sk.BisGueltig != null && ((DateTimeOffset?)sk.BisGueltig) < schicht.GueltigBis)
                    goAhead = false;

                // aktive keeps only active shifts, inaktive only inactive ones, and alle skips the
                // status check.
                if (goAhead && sk.Status != SchichtStatus.alle)
                {
                    if (sk.Status == SchichtStatus.aktive && !schicht.Aktiv)
                        goAhead = false;
                    else if (sk.Status == SchichtStatus.inaktive && schicht.Aktiv)
                        goAhead = false;
                }

                if (goAhead)
                {
                    {
                        // The group's employee count is fetched only for shifts that passed the
                        // cheaper filters, and a group with fewer employees than AnzahlMitarbeiter
                        // drops the shift.
                        schicht.GruppeAnzahlMitarbeiter = Facade.Instance.ErmittleZugeordneteMitarbeiter(schicht.GruppeId).Count;
                        if (schicht.GruppeAnzahlMitarbeiter < sk.AnzahlMitarbeiter)
                            goAhead = false;
                    }
                }

                if (goAhead)
                    schichten.Add(schicht);
            }
            return schichten;
        }

        /// <summary>
        /// Ermittel alle Mitarbeiter die in einer Schicht zugeordnet sind
        /// </summary>
        /// <returns></returns>
        public static List<Mitarbeiter> MitarbeiterVonAlleSchichtenErmitteln()
        {
            List<Mitarbeiter> lst = new List<Mitarbeiter>();
            // Shifts come from the search above with fresh criteria and without deleted shifts;
            // the ID check keeps the first occurrence when several shifts share a group or an
            // employee, at the cost of a linear scan per employee.
            foreach (var schicht in SchichtenErmitteln(new SchichtSuchkriterien(), false))
            {
                foreach (Mitarbeiter mitarbeiter in GruppenService.ErmittleZugeordneteMitarbeiter(schicht.GruppeId))
                {
                    if (lst.Exists(m => m.ID == mitarbeiter.ID) == false)
                    {
                        lst.Add(mitarbeiter);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Ermittel alle Mitarbeiter die in einer Schicht zugeordnet sind
        /// </summary>
        /// <returns></returns>
        public static List<Mitarbeiter> MitarbeiterVonEinSchichtenErmitteln(ulong schichtId)
        {
            List<Mitarbeiter> lst = new List<Mitarbeiter>();
            // The shift is loaded first only to get its group ID; the ID check drops employees
            // listed more than once for that group.
            foreach (Mitarbeiter mitarbeiter in GruppenService.ErmittleZugeordneteMitarbeiter(ErmittleSchicht(schichtId).GruppeId))
            {
                if (lst.Exists(m => m.ID == mitarbeiter.ID) == false)
                {
                    lst.Add(mitarbeiter);
                }
            }
            return lst;
        }

        public static bool IsMitarbeiterUseSchichten(ulong userId, DateTime? fromDate = null)
        {
            return GruppeKontextDB.IsMitarbeiterUseSchichten(userId, fromDate);
        }
    }
}
