using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.Utils;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;

namespace Evrolor.Zeiterfassung.Logic
{
    public partial class SingletonBusinessFacade
    {
        public bool IsMonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            return UeberstundenService.IsMonatAbgeschlossen(mitarbeiterId, monat);
        }

        /// <summary>
        /// The last day of the last closed month of the employee, or null when none is closed.
        /// </summary>
        public DateTime? GetLetztenAbgeschlossenenMonat(Mitarbeiter mitarbeiter)
        {
            MonatsabschlussDB.Kontostand letzter = MonatsabschlussDB.ErmittleKontostaende(mitarbeiter.ID).LastOrDefault(s => s.IstAbgeschlossen);
            return letzter != null ? letzter.Monat.AddMonths(1).AddDays(-1) : (DateTime?)null;
        }

        public DateTime? GetAbschlussdatumUeberstundenStandardkonto(long mitarbeiterId, DateTime monat)
        {
            return UeberstundenService.GetAbschlussdatumUeberstundenStandardkonto(mitarbeiterId, monat);
        }

        /// <summary>
        /// Whether a month after the given one is closed already.
        /// </summary>
        public bool IsMindEinFolgemonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            DateTime anfang = MonatsabschlussDB.Monatsanfang(monat);
            return MonatsabschlussDB.ErmittleKontostaende(mitarbeiterId).Any(s => s.IstAbgeschlossen && s.Monat > anfang);
        }

        public MonatsAllWerte GetData4Monatsbericht(Mitarbeiter mitarbeiter, DateTime monat, bool isZuschlagNeed)
        {
            bool krank = false;
            bool ueberstunden = false;
            return MonatsberichtService.getMonatsberichtTageEinzeln(mitarbeiter, monat, false, isZuschlagNeed, ref krank, ref ueberstunden, false, null);
        }

        /// <summary>
        /// The month values of the user, with surcharges when they are switched on globally and
        /// not off for the employee.
        /// </summary>
        public MonatsAllWerte GetData4Monatsbericht(ulong mitarbeiterId, DateTime monat)
        {
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(mitarbeiterId);
            MitarbeiterEinstellungen me = GlobalCache.Instance.GetMitarbeiterEinstellungen(ma.ID, ma.OrgUnit != null ? ma.OrgUnit.ID : 0);
            bool zuschlag = GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv && (me.ZuschlagAktivMA ?? true);
            return GetData4Monatsbericht(ma, monat, zuschlag);
        }

        /// <summary>
        /// A month can be released once it is over (or on its last day, when the current day
        /// counts in the balance), while it is neither closed nor released.
        /// </summary>
        public bool IsMonatFreigebbar(ulong mitarbeiterId, DateTime monat, GlobaleEinstellungen ges)
        {
            GlobaleEinstellungen global = ges ?? GlobalCache.Instance.GlobaleEinstellungen;
            DateTime monatsende = MonatsabschlussDB.Monatsanfang(monat).AddMonths(1).AddDays(-1);
            bool vorbei = monatsende < DateTime.Today || (monatsende == DateTime.Today && global.AktTagImSaldoBeruecksichtigen);
            return vorbei && !IsMonatAbgeschlossen(mitarbeiterId, monat) && !MonatsabschlussDB.IstFreigegeben(mitarbeiterId, monat);
        }

        /// <summary>
        /// The booking requests of the month not decided yet: they would lapse with the closing,
        /// so the month can't be closed while there are any. Null when there are none.
        /// </summary>
        public List<TimeTableEntry> GetVerfallenDaten(ulong mitarbeiterId, DateTime monat)
        {
            DateTime anfang = MonatsabschlussDB.Monatsanfang(monat);
            List<TimeTableEntry> offen = ZeitstempelDB.ErmittleOffeneAntraege(mitarbeiterId, new DateTimeOffset(anfang), new DateTimeOffset(anfang.AddMonths(1)).AddTicks(-1));
            return offen.Count > 0 ? offen : null;
        }

        /// <summary>
        /// Closes the month: stores its balance (kontoAktuelNew when set by hand, else the one
        /// worked out) with the closing date and comment, and the surcharges of the month. Needs
        /// the right to close months; a closed month can't be closed again.
        /// </summary>
        public void MonatsabschlussSpeichern(Mitarbeiter mitarbeiter, DateTime monat, double? kontoAktuelNew, string kommentar, List<ZuschlagProTag> zuschlaege)
        {
            if (!Hat_ZE_Recht(RechtMonatsabschluss))
            {
                throw new ApplicationException("MsgUserHasNoPermission");
            }
            if (IsMonatAbgeschlossen(mitarbeiter.ID, monat))
            {
                throw new ApplicationException("MsgMonatAbgeschlossen");
            }
            double stand = kontoAktuelNew ?? MonatsberichtService.Berechne(mitarbeiter, monat, false).Stand;
            MonatsabschlussDB.KontostandSpeichern(mitarbeiter.ID, monat, stand, kommentar, DateTime.Now);
            if (zuschlaege != null)
            {
                MonatsabschlussDB.ZuschlaegeSpeichern(mitarbeiter.ID, monat, zuschlaege);
            }
            MonatsabschlussDB.SaldoAlsVeraltetMarkieren(mitarbeiter.ID);
        }
    }
}
