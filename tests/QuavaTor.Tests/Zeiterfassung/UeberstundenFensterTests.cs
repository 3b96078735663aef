/*
 * Drives overtime and surcharge entries through the Facade the way the overtime window does, and
 * checks the balances it shows. Eintragen creates an entry with only the type's class set, and
 * each entry is then approved by reading it back and setting APPROVAL. The month report is read
 * before and after, so the assertions compare differences rather than absolute balances. The
 * surcharge test changes global settings and so runs on a fresh database, where each settings save
 * is followed by a cache refresh before any report is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Zeiterfassung
{
    /// <summary>
    /// Overtime entries as the overtime window makes them (wndovertime.btnRequest_Click: the type
    /// named by its class only), approved, then the balance the window shows and the list of the
    /// payments tab (TabBenutzerZahlung.ExecuteSearch).
    /// </summary>
    [Collection("Database")]
    public class UeberstundenFensterTests
    {
        /// <summary>
        /// Kept for OnFreshDatabase in the surcharge test.
        /// </summary>
        private readonly DatabaseFixture db;

        public UeberstundenFensterTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Hours are turned into whole minutes: 2.5 gives 150 and 1.25 gives 75, and the cast drops
        /// any fraction of a minute. The id returned is 0 when the entry is refused, with the
        /// reason written into meldung.
        /// </summary>
        private static ulong Eintragen(Mitarbeiter ma, string klasse, DateTime tag, double stunden, ref string meldung)
        {
            CalendarEntry eintrag = new CalendarEntry
            {
                ID = 0,
                UserID = ma.ID,
                EntryStart = tag,
                EntryEnd = tag,
                Type = new CalendarEntryType { CalClass = klasse },
                OverTime = (int)TimeSpanUtil.FromDoubleHours(stunden).TotalMinutes,
                Comment = "",
                EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY")
            };
            // Message texts by key, for the same type in one period and for a collision, so a
            // refusal shows as readable text in meldung.
            Dictionary<string, string> fText = new Dictionary<string, string>
            {
                { "DialogCalendarEntryMSGGleicTypInGleichPeriod", "gleicher Typ" },
                { "DialogUeberstundenEntryCollision", "Überschneidung" }
            };
            return Facade.Instance.CreateOvertimeEntryInUM4(eintrag, fText, ref meldung);
        }

        /// <summary>
        /// Reads the current month's report, so the value depends on the day the test runs. The
        /// tests use only differences between two readings.
        /// </summary>
        private static double Kontostand(Mitarbeiter ma)
        {
            // wndovertime.GetArbeitsZeitKonto: the account of the current month.
            return Facade.Instance.GetData4Monatsbericht(ma, DateTimeUtil.GetFirstDayOfMonth(DateTime.Now), true).StandardkontoAktuell;
        }

        [Fact]
        public void APayoutACreditAndAReductionChangeTheBalanceAndThePayoutIsListed()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Konto");
            // Read before any entry is made, as the base for the difference checked below.
            double vorher = Kontostand(ma);
            string meldung = "";
            ulong auszahlung = Eintragen(ma, "ZE_MOD_AUSZAHLUNG", new DateTime(2024, 5, 14), 2.5, ref meldung);
            ulong gutschrift = Eintragen(ma, "ZE_GUT_SCHRIFT", new DateTime(2024, 5, 15), 4, ref meldung);
            ulong reduzierung = Eintragen(ma, "ZE_REDUZIERUNG", new DateTime(2024, 5, 16), 1.25, ref meldung);
            // The three entries, of different types on different days, raise no message.
            Assert.Equal("", meldung);

            // A second payout in the same period is refused.
            Assert.Equal(0UL, Eintragen(ma, "ZE_MOD_AUSZAHLUNG", new DateTime(2024, 5, 14), 1, ref meldung));
            Assert.Equal("gleicher Typ", meldung);

            foreach (ulong id in new[] { auszahlung, gutschrift, reduzierung })
            {
                string text = "";
                // Each entry is approved as read back from the database, and the same id must come
                // back.
                Assert.Equal(id, Facade.Instance.SetCalendarEntry(Facade.Instance.GetCalendarEntryByID(id), "APPROVAL", ref text, false));
            }
            // The credit adds while the payout and reduction subtract: vorher + 4 - 2.5 - 1.25 =
            // vorher + 0.25, to two decimals.
            Assert.Equal(vorher + 4 - 2.5 - 1.25, Kontostand(ma), 2);

            // The payments tab, whole year 2024, its first account.
            IEnumerable<CalendarEntry> liste = Facade.Instance.GetPaymentsAndLeisureBalancing(ma, (int)UberstundenEintragArt.RestzeitBuchung, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), false);
            // The RestzeitBuchung list over 2024 holds only the payout; the credit and the
            // reduction are not in it.
            CalendarEntry gelistet = Assert.Single(liste);
            Assert.Equal(auszahlung, gelistet.ID);
            // 2.5 h is stored as 150 minutes.
            Assert.Equal(150, gelistet.OverTimeMinutes);
        }

        [Fact]
        public void SurchargeBookingsArePaidOutOrConvertedAndTheConvertedOnesGoIntoTheAccount()
        {
            // On a database of its own: the settings and the surcharge rates are global.
            db.OnFreshDatabase("QuavaTorZuschlag", conn =>
            {
                // Fills the global cache before the settings are read from it.
                Facade.Instance.FillGlobalCache();
                // ucZeGlobaleEinstellungen: "Zuschläge aktiv" ticked and saved; Saturday 100 % taxed, Sunday 100 % tax-free.
                GlobaleEinstellungen einstellungen = Facade.Instance.ErmittleGlobaleEinstellungen();
                einstellungen.ZuschlagIsAktiv = true;
                // Saved and then followed by a refresh of the global cache, so the reports below
                // see surcharges as active.
                Assert.True(Facade.Instance.GlobaleEinstellungenSpeichern(einstellungen));
                Facade.Instance.CacheUpdate_Globale();
                // Both rates are 100 % from AktivSeit; only Sunday's is marked tax-free.
                Facade.Instance.SaveZuschlagEinstellungen(new Zuschlag { Comb = ZuschlagComb.Samstag, Prozent = 100, GueltigVon = AktivSeit });
                Facade.Instance.SaveZuschlagEinstellungen(new Zuschlag { Comb = ZuschlagComb.Sonntag, Prozent = 100, IsTaxFree = true, GueltigVon = AktivSeit });

                // Saturday 2 March 2024 8:00-12:00 and Sunday 8:00-11:00: 4 h taxed and 3 h tax-free surcharges.
                Mitarbeiter ma = NeuerMitarbeiter("Berg");
                Buche(ma, new DateTime(2024, 3, 2, 8, 0, 0), true);
                Buche(ma, new DateTime(2024, 3, 2, 12, 0, 0), false);
                Buche(ma, new DateTime(2024, 3, 3, 8, 0, 0), true);
                Buche(ma, new DateTime(2024, 3, 3, 11, 0, 0), false);
                DateTime maerz = new DateTime(2024, 3, 1);
                // Both readings are taken after the weekend bookings and before the surcharge
                // entries.
                double vorher = Kontostand(ma);
                double maerzVorher = Facade.Instance.GetData4Monatsbericht(ma, maerz, true).StandardkontoAktuell;

                // The window's four surcharge bookings, approved.
                string meldung = "";
                // All four entries fall on 28 March, inside the month read below.
                DateTime tag = new DateTime(2024, 3, 28);
                ulong[] ids =
                {
                    Eintragen(ma, "ZUSCHLAGE_TAX_AUS", tag, 0.75, ref meldung),
                    Eintragen(ma, "ZUSCHLAGE_FREE_AUS", tag, 0.5, ref meldung),
                    Eintragen(ma, "ZUSCHLAGE_TAX_CONV", tag, 1.5, ref meldung),
                    Eintragen(ma, "ZUSCHLAGE_FREE_CONV", tag, 1, ref meldung)
                };
                Assert.Equal("", meldung);
                foreach (ulong id in ids)
                {
                    string text = "";
                    Assert.Equal(id, Facade.Instance.SetCalendarEntry(Facade.Instance.GetCalendarEntryByID(id), "APPROVAL", ref text, false));
                }

                MonatsAllWerte w = Facade.Instance.GetData4Monatsbericht(ma, maerz, true);
                // Paid-out and converted surcharge hours are reported apart by tax status, exactly
                // as booked.
                Assert.Equal(0.75, w.ZuschlageZahlungTax, 2);
                Assert.Equal(0.5, w.ZuschlageZahlungTaxFree, 2);
                Assert.Equal(1.5, w.UeberstundenAusZuschlageTax, 2);
                Assert.Equal(1.0, w.UeberstundenAusZuschlageTaxFree, 2);
                // wndovertime.GetArbeitsZeitKonto: surcharge balance = earned - paid out - converted.
                Assert.Equal(4 - 0.75 - 1.5, w.ZuschlagWerte.SaldoMonatTax().TotalHours - w.ZuschlageZahlungTax - w.UeberstundenAusZuschlageTax, 2);
                // What remains is 4 - 0.75 - 1.5 = 1.75 h taxed and 3 - 0.5 - 1.0 = 1.5 h
                // tax-free.
                Assert.Equal(3 - 0.5 - 1.0, w.ZuschlagWerte.SaldoMonatTaxFree().TotalHours - w.ZuschlageZahlungTaxFree - w.UeberstundenAusZuschlageTaxFree, 2);
                // Only the converted hours enter the account: 1.5 + 1.0 = 2.5, for March and for
                // the current month alike.
                Assert.Equal(maerzVorher + 2.5, w.StandardkontoAktuell, 2);
                Assert.Equal(vorher + 2.5, Kontostand(ma), 2);

                // With ZuschlagAutoUmwandlung all earned surcharges are converted, the conversion bookings not on top.
                einstellungen.ZuschlagAutoUmwandlung = true;
                // The same settings object is changed and saved again, with a cache refresh before
                // the report is read.
                Assert.True(Facade.Instance.GlobaleEinstellungenSpeichern(einstellungen));
                Facade.Instance.CacheUpdate_Globale();
                w = Facade.Instance.GetData4Monatsbericht(ma, maerz, true);
                // All 4 taxed and 3 tax-free earned hours now count as converted.
                Assert.Equal(4.0, w.UeberstundenAusZuschlageTax, 2);
                Assert.Equal(3.0, w.UeberstundenAusZuschlageTaxFree, 2);
                // The account gains 7, not 7 plus the 2.5 of the conversion bookings.
                Assert.Equal(maerzVorher + 7, w.StandardkontoAktuell, 2);
            });
        }
    }
}
