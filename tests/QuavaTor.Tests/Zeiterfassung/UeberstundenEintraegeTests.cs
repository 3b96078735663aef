/*
 * Tests overtime entries and leave kept as calendar entries. A payout is created, refused a second
 * time in the same period, listed, reported as a PDF and deleted. A leave counts toward the day's
 * target only once it is approved. Eintrag builds each entry for a single whole day with the type
 * picked by its class, so the tests differ only in class, day and minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Zeiterfassung
{
    [Collection("Database")]
    public class UeberstundenEintraegeTests
    {
        public UeberstundenEintraegeTests(DatabaseFixture db)
        {
        }

        /// <summary>
        /// The type is the first non-deleted one of the class, and First throws if there is none.
        /// OverTime is in minutes, and start and end fall on the same day.
        /// </summary>
        private static CalendarEntry Eintrag(Mitarbeiter ma, string klasse, DateTime tag, int minuten)
        {
            return new CalendarEntry
            {
                User = MitarbeiterDB.GetUser(ma.ID),
                UserID = ma.ID,
                Type = CalendarEntryDB.GetCalendarEntryTypes().First(t => t.CalClass == klasse && !t.IsDeleted),
                EntryStart = tag,
                EntryEnd = tag,
                EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY"),
                OverTime = minuten,
                Comment = "Quartal"
            };
        }

        [Fact]
        public void APayoutIsEnteredListedAndReportedButNotTwiceInOnePeriod()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Auszahlung");
            DateTime tag = new DateTime(2023, 11, 15);
            Dictionary<string, string> texte = new Dictionary<string, string> { { "DialogCalendarEntryMSGGleicTypInGleichPeriod", "schon da" } };
            string meldung = "";
            // 300 minutes, or 5 h. The new entry's id is non-zero, and the entry starts in status
            // APPLICATION.
            ulong id = Ze.CreateOvertimeEntryInUM4(Eintrag(ma, "ZE_MOD_AUSZAHLUNG", tag, 300), texte, ref meldung);
            Assert.NotEqual(0UL, id);
            Assert.Equal("APPLICATION", CalendarEntryDB.GetCalendarEntryByID(id).ActualStatus);

            string zweite = "";
            // A second payout in the same period returns 0, and the text under the texte key is
            // written into zweite.
            Assert.Equal(0UL, Ze.CreateOvertimeEntryInUM4(Eintrag(ma, "ZE_MOD_AUSZAHLUNG", tag, 60), texte, ref zweite));
            Assert.Equal("schon da", zweite);

            // The payout is the one entry listed under Auszahlen, and nothing is listed under
            // AbfeiernVonGleitzeitkonto.
            Assert.Equal(new[] { id }, Ze.GetPaymentsAndLeisureBalancing(ma, (int)UberstundenEintragArt.Auszahlen, null, null, false).Select(e => e.ID));
            Assert.Empty(Ze.GetPaymentsAndLeisureBalancing(ma, (int)UberstundenEintragArt.AbfeiernVonGleitzeitkonto, null, null, false));

            // The November report returns the path of a non-empty temporary file and the report
            // itself; the file is deleted afterwards.
            StringHashMap bericht = Ze.GetZahlungsuebersichtBerichtPdfPfad(ma, (int)UberstundenEintragArt.Auszahlen, new DateTime(2023, 11, 1), new DateTime(2023, 11, 30), false, false);
            string datei = (string)bericht.Value("tempPath");
            Assert.True(new FileInfo(datei).Length > 0);
            Assert.NotNull(bericht.Value("report"));
            File.Delete(datei);

            // After the deletion the payout list is empty again.
            Assert.True(Ze.DeleteCalendarEntryInUM4(id));
            Assert.Empty(Ze.GetPaymentsAndLeisureBalancing(ma, (int)UberstundenEintragArt.Auszahlen, null, null, false));
        }

        [Fact]
        public void AnApprovedLeaveCountsForTheDaysTarget()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Urlaub");
            DateTime mittwoch = new DateTime(2023, 11, 8);
            CalendarEntry urlaub = Eintrag(ma, "LEAVESUB_ABSENCE", mittwoch, 0);
            string meldung = "";
            // CREATE returns the id, which is set on the entry before the APPLICATION step, so
            // that step and the CREATE step both act on the same entry.
            urlaub.ID = CalendarEntryDB.SetCalendarEntry(urlaub, "CREATE", ref meldung, false);
            Assert.Equal(urlaub.ID, CalendarEntryDB.SetCalendarEntry(urlaub, "APPLICATION", ref meldung, false));
            // While the leave is only applied for, it counts nothing for the day.
            Assert.Equal(TimeSpan.Zero, Tag(ma, mittwoch).Tagesarbeitszeit);

            System.Threading.Thread.Sleep(20);
            // Approval is set on the entry as freshly read back. After it the day counts 8 h and
            // is marked absent, not present.
            Assert.Equal(urlaub.ID, CalendarEntryDB.SetCalendarEntry(CalendarEntryDB.GetCalendarEntryByID(urlaub.ID), "APPROVAL", ref meldung, false));
            AuswertungMonatsberichtTagDto tag = Tag(ma, mittwoch);
            Assert.Equal(TimeSpan.FromHours(8), tag.Tagesarbeitszeit);
            Assert.True(tag.abwesenheit);
            Assert.False(tag.anwesenheit);
        }
    }
}
