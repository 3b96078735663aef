/*
 * Assembles one employee's monthly report data and computes that month's overtime account values.
 * getMonatsberichtTageEinzeln loads the user and holidays, asks MitarbeiterService for each
 * calendar day's data while monthly accumulators travel through ref parameters, then puts the day
 * list, totals, carried-over balance and per-employee limits into a StringHashMap under
 * MonatsberichtConst keys. The carried balance comes from a stored standard-account entry via
 * getUeberstundenStand, otherwise from the caller's saldenDerMonateCache, otherwise it is computed
 * and added to that cache. BerechneUeberstundenAktuell works only on its arguments: it applies
 * forfeiture, the monthly cap and withdrawals to the month's difference, offsets the standard
 * account, caps it and moves overflow into the special account.
 */
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using System;
using System.Collections.Generic;

namespace QuavaTor.Businnes.Service
{
    public partial class MonatsberichtService
    {
        /// <summary>
        /// Reads the month from monatsberichtParameter.Monat and the employee from both its
        /// mitarbeiterId and mitarbeiter; saldenDerMonateCache is taken by ref and may gain an
        /// entry for the previous month, so one dictionary can be shared across several calls.
        /// </summary>
        public static StringHashMap getMonatsberichtTageEinzeln(AuswertungMonatsberichtParameter monatsberichtParameter, ref Dictionary<DateTime, TimeSpan> saldenDerMonateCache)
        {
            var result = new StringHashMap();

            //* Mitarbeiterdaten zusammentragen
            AbsenceUser currentUser = SingletoneUM.Instance.am.GetUser(monatsberichtParameter.mitarbeiterId, false, true, false, false);

            //* Zeiterfassungsaktivierung/Parameter einholen
            var zeitEfActive = GlobalCache.Instance.zeAktiv;
            var zeitEfActivationDate = GlobalCache.Instance.zeAktivierung;
            var arbeitszeitprodag = MitarbeiterService.GetRuestzeitDesMitarbeiters(monatsberichtParameter.mitarbeiterId);
            // The employee value is taken as minutes: 15 becomes a TimeSpan of 00:15:00, which
            // each day's calculation receives.
            var arbeitszeitprodagSpan = new TimeSpan(0,arbeitszeitprodag,0);

            var berechnungscode = GlobalService.GetBerechnungsverfAutomPausenabzug();
            int berechnungscodeValue = 0;
            if (berechnungscode != null)
                berechnungscodeValue = (int)berechnungscode;

            //* Feiertagsliste für den Mitarbeiter ziehen
            var holidaylist = SingletoneUM.Instance.am.GetHolidayListOfUser(currentUser);

            //* Monatsliste aufbauen
            int daysCount = DateTime.DaysInMonth(monatsberichtParameter.Monat.Year, monatsberichtParameter.Monat.Month);
            var tageMonatsliste = new List<AuswertungMonatsberichtTagDto>();
            var zeitbuchungenCache = new Dictionary<int, Zeitbuchung>();

            //* Tageswerte
            TimeSpan iPauseGebucht = new TimeSpan();
            // These start at zero and go by ref into every day's ErmittleTagesdaten call, so after
            // the loop they hold whatever those calls gathered across the whole month.
            TimeSpan iArbeitszeitGebucht = new TimeSpan();
            TimeSpan iArbeitszeitErgebnis = new TimeSpan();
            TimeSpan iMinusMin = new TimeSpan();
            TimeSpan iPlusMin = new TimeSpan();

            double ueGenommen = 0;
            double ueAusbezahlt = 0;
            double ueGenommenGleitzeit = 0;
            double sollKampfpausenSumMonat = 0;

            // The cutoff is the last millisecond of yesterday: a call at 10:00 yields the previous
            // day at 23:59:59.999, and the same cutoff goes to every day of the month.
            DateTime till = DateTime.Now.AddDays(-1);
            //umso weiter in die Vergangenheit zurückgerechnet werden muss, desto besser ist diese Vergleichsvariable
            DateTime tillAuswertung = new DateTime(till.Year, till.Month, till.Day, 23, 59, 59, 999);

            //* Liste mit allen Tagesdaten aufbauen

            for (int i = 1; i <= daysCount; i++)
            {
                // Midnight of day i; the loop runs from 1 to DaysInMonth, so a February in a leap
                // year gives 29 calls and the list holds the days in calendar order.
                DateTime tag = new DateTime(monatsberichtParameter.Monat.Year, monatsberichtParameter.Monat.Month, i, 0, 0, 0, 0);
                DateTime tog = tag.AddDays(1).Subtract(new TimeSpan(0, 0, 0, 0, 1));
                // Each call returns the day's DTO and updates the ref accumulators, so all days
                // are processed in this single pass before any totals are read.
                var tagDaten = MitarbeiterService.ErmittleTagesdaten(monatsberichtParameter.mitarbeiter, currentUser, tag, ref iPlusMin, ref iMinusMin, ref ueGenommen, ref ueAusbezahlt, ref ueGenommenGleitzeit, ref sollKampfpausenSumMonat, ref iArbeitszeitGebucht, ref iPauseGebucht, ref iArbeitszeitErgebnis, arbeitszeitprodagSpan, holidaylist, zeitEfActive, zeitEfActivationDate, tillAuswertung);
                tageMonatsliste.Add(tagDaten);
            }

            result.Add(MonatsberichtConst.TagDtoListe, tageMonatsliste);

            // The key names do not follow the variable names: UeberstundenGenommen holds
            // ueGenommenGleitzeit, UeberstundenAusbezahlt holds ueGenommen, KampfpausenSoll holds
            // ueAusbezahlt and KampfpausenIst holds sollKampfpausenSumMonat; readers of the map
            // must use this mapping.
            result.Add(MonatsberichtConst.UeberstundenGenommen, ueGenommenGleitzeit); //ACHTUNG!!! Umdeutung!
            result.Add(MonatsberichtConst.UeberstundenAusbezahlt, ueGenommen); //ACHTUNG!!! Umdeutung!
            result.Add(MonatsberichtConst.KampfpausenSoll, ueAusbezahlt); //ACHTUNG!!! Umdeutung!
            result.Add(MonatsberichtConst.KampfpausenIst, sollKampfpausenSumMonat); //ACHTUNG!!! Umdeutung!
            result.Add(MonatsberichtConst.IArbeitszeitGebucht, iArbeitszeitGebucht);
            result.Add(MonatsberichtConst.IArbeitspauseGebucht, iPauseGebucht);
            result.Add(MonatsberichtConst.IArbeitszeitErgebnis, iArbeitszeitErgebnis);

            //Übertrag Vormonat
            var UEKontostandUebertrag = TimeSpan.Zero;

            // AddMonths keeps the day and time of Monat, and the result is the exact cache key, so
            // cache hits across calls need Monat passed in a consistent form such as the first of
            // the month.
            var vormonat = monatsberichtParameter.Monat.AddMonths(-1);
            var dictUeberstundenStand = getUeberstundenStand(monatsberichtParameter.mitarbeiterId, vormonat);
            // A stored balance counts when its id is above zero; the unboxing casts require "id"
            // to hold a long and "kontostand" a TimeSpan.
            if ((long)dictUeberstundenStand.Value("id") > 0) //Inhalt vorhanden
                UEKontostandUebertrag = (TimeSpan)dictUeberstundenStand.Value("kontostand");
            else //Kontostand nachträglich berechnen
            {
                // On a miss TryGetValue leaves UEKontostandUebertrag at TimeSpan.Zero, which is
                // the value cached when no computation runs below.
                if(saldenDerMonateCache.TryGetValue(vormonat, out UEKontostandUebertrag) == false)//vielleicht wurde der arbeitszeitsaldo schon berechnet
                {
                    // Months before activation get no computed balance; the comparison uses
                    // vormonat with its day, so with activation on the 10th and Monat on the 1st
                    // of the following month, vormonat falls before activation and zero is
                    // carried.
                    if (vormonat >= GlobalCache.Instance.zeAktivierung.Date)
                        UEKontostandUebertrag = UeberstundenService.GetArbeitszeitSaldoFuerMonat((long)monatsberichtParameter.mitarbeiterId, vormonat, ref saldenDerMonateCache);
                    saldenDerMonateCache.Add(vormonat, UEKontostandUebertrag);
                }
            }

            result.Add(MonatsberichtConst.UeUebertrag, UEKontostandUebertrag);

            //MitarbeiterService
            var minusDifferenzAnrechnen = MitarbeiterService.IsMinusDifferenzAnrechnenFuerMitarbeiters(monatsberichtParameter.mitarbeiterId);
            result.Add(MonatsberichtConst.MinusdifferenzAnrechnen, minusDifferenzAnrechnen);

            var ueVerfall = MitarbeiterService.GetUeberstundenVerfallDesMitarbeiters(monatsberichtParameter.mitarbeiterId);
            // The limit is stored in the map as a double, whatever numeric type the lookup
            // returns.
            result.Add(MonatsberichtConst.UeberstundenVerfall, Convert.ToDouble(ueVerfall));

            //MonatErmittlung
            var undertimeMax = MitarbeiterService.GetUeberstundenKontoMaxDesMitarbeiters(monatsberichtParameter.mitarbeiterId);
            result.Add(MonatsberichtConst.UeberstundenKontoMax, undertimeMax);

            var mdwUeMax = MitarbeiterService.GetUeberstundenMaxDesMitarbeiters(monatsberichtParameter.mitarbeiterId);
            result.Add(MonatsberichtConst.UeberstundenMax, mdwUeMax);

            //Arbeitszeit-Sollwerte und Ist-Stunden für den Mitarbeiter
            var diffAzSoll = iArbeitszeitGebucht.TotalMinutes - iArbeitszeitErgebnis.TotalMinutes;
            // diffAzSoll is in minutes and is turned into whole seconds by flooring: booked 630
            // minutes and result 600 give 30 minutes, 1800 seconds, 00:30:00, while a difference
            // of -0.01 minutes, -0.6 seconds, floors to -1 second.
            var iArbeitszeitGebuchtMinusErgebnis = new TimeSpan(0, 0, (int)Math.Floor(diffAzSoll * 60));
            result.Add(MonatsberichtConst.IArbeitszeitGebuchtMinusErgebnis, iArbeitszeitGebuchtMinusErgebnis);

            // Both Gleitzeit figures are read for the report month itself, while the carried
            // balance above belongs to the previous month.
            var ausgezahltGleitzeit = UeberstundenService.GetUeberstundenAusgezahltGleitzeit(monatsberichtParameter.mitarbeiterId, monatsberichtParameter.Monat);
            result.Add(MonatsberichtConst.UeberstundenAusgezahltGleitzeit, ausgezahltGleitzeit);

            var genommenGleitzeit = UeberstundenService.GetUeberstundenGenommenGleitzeit(monatsberichtParameter.mitarbeiterId, monatsberichtParameter.Monat);
            result.Add(MonatsberichtConst.UeberstundenGenommenGleitzeit, genommenGleitzeit);

            return result;
        }
        /// <summary>
        /// this methode returns the last stand before this month
        /// so its your undertimecount before this month
        /// </summary>
        /// <returns></returns>
        /// <param name="mitarbeiterId">EvroLor Mitarbeiter Identifier</param>
        /// <param name="monat">Monat des letzten Standes</param>
        public static StringHashMap getUeberstundenStand(UInt64 mitarbeiterId, DateTime monat)
        {
            // Asks only for the standard account type; callers read "id" and "kontostand" from the
            // returned map and treat an id above zero as a stored entry.
            return UeberstundenDB.GetUeberstundenkontoStandDesMitarbeitersZumMonat(mitarbeiterId, monat, UeberstundenkontoTyp.Standardkonto, true);
        }


        /// <summary>
        /// This methode calculates the overtime values of the current month
        /// </summary>
        /// <returns>the overtime values of the month</returns>
        public static UeberstundenMonatswerte BerechneUeberstundenAktuell(double ueUebertrag, double diffAzSoll, double ueVerfall, double? ueMax, bool minusDifferenzAnrechnen, double? ueKontoMax, UeberstundenEntnommen entnommeneUeberstunden, decimal vormonatKontostandSonderkonto)
        {
            //1) Berechnung wie für ein neuen Monat
            UeberstundenMonatswerte result = new UeberstundenMonatswerte();
            // All amounts are hours: the withdrawal TimeSpans are read through TotalHours and
            // combined with diffAzSoll, ueUebertrag, ueVerfall and both maxima, so the caller must
            // pass those in hours too.
            result.MonatSollIstDiff = diffAzSoll;
            result.UeAusgezahltArbeitszeit = entnommeneUeberstunden.AusbezahltArbeitszeit.TotalHours;
            result.UeGenommenArbeitszeit = entnommeneUeberstunden.GenommenArbeitszeit.TotalHours;
            // Working-time withdrawals reduce this month's result in step 3, standard-account
            // withdrawals reduce the carried balance in step 4, and special-account withdrawals
            // reduce only the special account.
            result.UeEntnommenArbeitszeit = entnommeneUeberstunden.AusbezahltArbeitszeit.TotalHours + entnommeneUeberstunden.GenommenArbeitszeit.TotalHours;
            result.UeAusgezahltStandardkonto = entnommeneUeberstunden.AusgezahltStandardkonto.TotalHours;
            result.UeGenommenStandardkonto = entnommeneUeberstunden.GenommenStandardkonto.TotalHours;
            result.UeEntnommenStandardkonto = entnommeneUeberstunden.AusgezahltStandardkonto.TotalHours + entnommeneUeberstunden.GenommenStandardkonto.TotalHours;

            result.UeAusgezahltSonderkonto = entnommeneUeberstunden.AusgezahltSonderkonto.TotalHours;
            result.UeGenommenSonderkonto = entnommeneUeberstunden.GenommenSonderkonto.TotalHours;
            result.UeEntnommenSonderkonto = entnommeneUeberstunden.AusgezahltSonderkonto.TotalHours + entnommeneUeberstunden.GenommenSonderkonto.TotalHours;

            result.StandardkontoVormonat = ueUebertrag;
            result.EinstellungMonatVerfall = ueVerfall;
            if (ueMax != null)
                result.EinstellungMonatKappung = (double)ueMax;

            //------------------------------Berechnungsworkflow------------------------------
            //Schritt1: Überstunden kommen (+) oder gehen (-)?
            if ((diffAzSoll > 0) && (diffAzSoll > ueVerfall)) //UE und UE größer UE-Verfall
            {
                // Surplus larger than the forfeit allowance: the first ueVerfall hours are
                // forfeited and the rest moves on. E.g. diffAzSoll 12, ueVerfall 2, ueMax 8, 3
                // hours withdrawn: NachVerfall 10, Gekappt 2, NachKappung 8, NachEntnahme 5.
                result.IstVerfallen = true;
                var postVerfall = diffAzSoll - ueVerfall;
                result.NachVerfall = postVerfall;
                result.Verfallen = ueVerfall;

                // A null ueMax skips capping, and the post-forfeit amount passes through
                // unchanged.
                var postKappung = postVerfall;

                //Schritt2: Überstunden überschreiten UE-Max (MonatswertMax)?
                //Schritt2: UE-Max prüfen, falls Max = null wird die aktuelle Berechnung regulär zur Kontoberechnung geführt
                if ((ueMax != null) && (postKappung > ueMax))
                {
                    result.IstGekappt = true;
                    var gekappt = postKappung - (double)ueMax;//Gekapptes

                    result.Gekappt = gekappt;
                    postKappung = (double)ueMax;
                    result.NachKappung = (double)ueMax;
                }
                else
                {
                    result.IstGekappt = false;
                    result.NachKappung = postKappung; //wird für die Darstellung gebraucht
                }

                //Schritt3: Entnahme
                result.IstEntnommen = (result.UeEntnommenArbeitszeit > 0);
                var postEntnahme = postKappung;
                // Withdrawals can exceed what remains: 1 hour left and 3 withdrawn give
                // NachEntnahme -2.
                postEntnahme -= result.UeEntnommenArbeitszeit;
                result.NachEntnahme = postEntnahme;
            }
            else if ((diffAzSoll > 0) && (diffAzSoll <= ueVerfall)) //Überstunden aber alles verfallen 
            {
                // The whole surplus is forfeited: diffAzSoll 1.5 with ueVerfall 2 gives Verfallen
                // 1.5 and NachVerfall 0, so the month's result is just minus the working-time
                // withdrawals.
                result.IstVerfallen = true;
                result.NachVerfall = 0;
                result.Verfallen = diffAzSoll;

                // Starting from zero, the cap test below can only pass for a negative ueMax.
                var postKappung = 0d;

                //Schritt2: Überstunden überschreiten UE-Max (MonatswertMax)?
                //Schritt2: UE-Max prüfen, falls Max = null wird die aktuelle Berechnung regulär zur Kontoberechnung geführt
                if ((ueMax != null) && (postKappung > ueMax))
                {
                    result.IstGekappt = true;
                    var gekappt = postKappung - (double)ueMax;//Gekapptes

                    result.Gekappt = gekappt;
                    postKappung = (double)ueMax;
                    result.NachKappung = (double)ueMax;
                }
                else
                {
                    result.IstGekappt = false;
                }

                //Schritt3: Entnahme
                result.IstEntnommen = (result.UeEntnommenArbeitszeit > 0);
                var postEntnahme = postKappung;
                postEntnahme -= result.UeEntnommenArbeitszeit;
                result.NachEntnahme = postEntnahme;
            }
            else if ((diffAzSoll < 0) & (minusDifferenzAnrechnen)) //negative Differenz wird angerechnet
            {
                // A deficit, when counted, skips forfeiture and capping: diffAzSoll -4 with 1 hour
                // withdrawn gives NachEntnahme -5.
                result.IstVerfallen = false;
                result.Verfallen = 0;
                result.NachVerfall = diffAzSoll;

                result.IstGekappt = false;
                result.NachKappung = diffAzSoll; //wird für die Darstellung gebraucht

                //Schritt3: Entnahme
                result.IstEntnommen = (result.UeEntnommenArbeitszeit > 0);
                result.NachEntnahme = diffAzSoll - result.UeEntnommenArbeitszeit;
            }
            else //kein Verfall
            {
                // Reached for a zero difference and for a deficit that is not counted; the deficit
                // is dropped, so diffAzSoll -4 with 1 hour withdrawn gives NachEntnahme -1.
                result.IstVerfallen = false;
                result.Verfallen = 0;
                result.NachVerfall = 0;

                result.IstGekappt = false;
                result.NachKappung = 0;

                //Schritt3: Entnahme
                result.IstEntnommen = (result.UeEntnommenArbeitszeit > 0);
                result.NachEntnahme = 0 - result.UeEntnommenArbeitszeit;
            }

            //Schritt4: Verrechnung mit UE-Konto
            result.StandardkontoNachEntnahme = result.StandardkontoVormonat - result.UeEntnommenStandardkonto;
            // Account after the month: previous balance minus standard-account withdrawals plus
            // the month's result; e.g. 20 carried, 5 withdrawn and NachEntnahme 5 give 20.
            result.StandardkontoNachArbeitszeitVerrechnung = result.StandardkontoNachEntnahme + (result.NachEntnahme);
            //Ergebnis von Schritt 4 geht in die Monatsdifferenz und wird für die Darstellung gebraucht

            if (ueKontoMax != null)
            {
                result.EinstellungMaxStandardkonto = (double)ueKontoMax;
                // Only the part above ueKontoMax moves out: 20 against a maximum of 18 gives
                // StandardkontoUeberlauf 2 and StandardkontoNachKappung 18.
                if (result.StandardkontoNachArbeitszeitVerrechnung > ueKontoMax)
                {
                    result.IstStandardkontoMaxKappung = true;
                    result.StandardkontoUeberlauf = result.StandardkontoNachArbeitszeitVerrechnung - (double)ueKontoMax;
                    result.StandardkontoNachKappung = (double)ueKontoMax;
                }
                else
                {
                    result.IstStandardkontoMaxKappung = false;
                    result.StandardkontoUeberlauf = 0;
                    result.StandardkontoNachKappung = result.StandardkontoNachArbeitszeitVerrechnung;
                }
            }
            else
            {
                result.StandardkontoNachKappung = result.StandardkontoNachArbeitszeitVerrechnung;
            }
            result.StandardkontoAktuell = result.StandardkontoNachKappung;

            result.SonderkontoVormonat = (double)vormonatKontostandSonderkonto;
            // The overflow from the standard-account cap feeds the special account: 3 carried, 2
            // overflow and 6 withdrawn give -1.
            result.SonderkontoAktuell = result.SonderkontoVormonat + result.StandardkontoUeberlauf - result.UeEntnommenSonderkonto; //Akual kann negativ sein!
            return result;

        }
    }
}
