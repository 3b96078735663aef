using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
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
        public UeberstundenFensterTests(DatabaseFixture db)
        {
        }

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
            Dictionary<string, string> fText = new Dictionary<string, string>
            {
                { "DialogCalendarEntryMSGGleicTypInGleichPeriod", "gleicher Typ" },
                { "DialogUeberstundenEntryCollision", "Überschneidung" }
            };
            return Facade.Instance.CreateOvertimeEntryInUM4(eintrag, fText, ref meldung);
        }

        private static double Kontostand(Mitarbeiter ma)
        {
            // wndovertime.GetArbeitsZeitKonto: the account of the current month.
            return Facade.Instance.GetData4Monatsbericht(ma, DateTimeUtil.GetFirstDayOfMonth(DateTime.Now), true).StandardkontoAktuell;
        }

        [Fact]
        public void APayoutACreditAndAReductionChangeTheBalanceAndThePayoutIsListed()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Konto");
            double vorher = Kontostand(ma);
            string meldung = "";
            ulong auszahlung = Eintragen(ma, "ZE_MOD_AUSZAHLUNG", new DateTime(2024, 5, 14), 2.5, ref meldung);
            ulong gutschrift = Eintragen(ma, "ZE_GUT_SCHRIFT", new DateTime(2024, 5, 15), 4, ref meldung);
            ulong reduzierung = Eintragen(ma, "ZE_REDUZIERUNG", new DateTime(2024, 5, 16), 1.25, ref meldung);
            Assert.Equal("", meldung);

            // A second payout in the same period is refused.
            Assert.Equal(0UL, Eintragen(ma, "ZE_MOD_AUSZAHLUNG", new DateTime(2024, 5, 14), 1, ref meldung));
            Assert.Equal("gleicher Typ", meldung);

            foreach (ulong id in new[] { auszahlung, gutschrift, reduzierung })
            {
                string text = "";
                Assert.Equal(id, Facade.Instance.SetCalendarEntry(Facade.Instance.GetCalendarEntryByID(id), "APPROVAL", ref text, false));
            }
            Assert.Equal(vorher + 4 - 2.5 - 1.25, Kontostand(ma), 2);

            // The payments tab, whole year 2024, its first account.
            IEnumerable<CalendarEntry> liste = Facade.Instance.GetPaymentsAndLeisureBalancing(ma, (int)UberstundenEintragArt.RestzeitBuchung, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), false);
            CalendarEntry gelistet = Assert.Single(liste);
            Assert.Equal(auszahlung, gelistet.ID);
            Assert.Equal(150, gelistet.OverTimeMinutes);
        }
    }
}
