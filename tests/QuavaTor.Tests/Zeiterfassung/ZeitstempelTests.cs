/*
 * Checks time stamps booked the way the terminal books them, each test on a fresh employee from
 * NeuerMitarbeiter with Monday to Friday workdays of 480 minutes and tracking active since 2023.
 * The tests read the stamps back as day data, as a terminal lookup and as the current status, and
 * pair starts with ends. They also check that a closed month refuses new stamps.
 */
using System;
using System.Collections.Generic;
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
    public class ZeitstempelTests
    {
        public ZeitstempelTests(DatabaseFixture db)
        {
        }

        [Fact]
        public void ATimeStampBookedForAnEmployeeIsInTheDaysData()
        {
            // The name also names the employee's department.
            Mitarbeiter ma = NeuerMitarbeiter("Stempel");
            // A Tuesday, so a planned workday after the tracking start.
            DateTime tag = new DateTime(2023, 3, 14);
            // Buche returns the new stamp's ID, kept to match the start read back below.
            long kommen = Buche(ma, tag.AddHours(8), true);
            Buche(ma, tag.AddHours(16.5), false);

            // The interval starts and ends on the same day, so Single expects exactly one day.
            TimeTableDay tagesdaten = Ze.GetWorkDayDataForTimeInterval(Ze.GetUserByID((long)ma.ID, true), new DateTimeOffset(tag), new DateTimeOffset(tag), false).Single();
            Assert.True(tagesdaten.IsPlannedWorkDay);
            Assert.Equal(new[] { kommen }, tagesdaten.TimeStamps.Where(s => s.IsStart).Select(s => s.ID));
            Assert.Equal(tag.AddHours(16.5), tagesdaten.TimeStamps.Single(s => !s.IsStart).TimeStamp.DateTime);

            AuswertungMonatsberichtTagDto werte = Tag(ma, tag);
            // 8:00 to 16:30 gives 8.5 hours, and the test expects no break to be taken off. The
            // target of 8 hours comes from the default 480 minutes.
            Assert.Equal(TimeSpan.FromHours(8.5), werte.Tagesarbeitszeit);
            Assert.Equal(TimeSpan.FromHours(8), werte.SollTagesarbeitszeit);
            Assert.True(werte.anwesenheit);
        }

        [Fact]
        public void ATerminalBookingIsFoundAgainAndATimeStampInAClosedMonthIsRefused()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Terminal");
            // A Monday; the stamp is a start at 7:45.
            DateTime zeitpunkt = new DateTime(2023, 2, 6, 7, 45, 0);
            Buche(ma, zeitpunkt, true);

            Assert.True(SyncServiceSettingsDB.IsBuchungExixt(new DataOffBuchung { UserId = ma.ID, TimeStamp = new DateTimeOffset(zeitpunkt) }));
            // The same employee five minutes later is not found, so the lookup matches the exact
            // time.
            Assert.False(SyncServiceSettingsDB.IsBuchungExixt(new DataOffBuchung { UserId = ma.ID, TimeStamp = new DateTimeOffset(zeitpunkt.AddMinutes(5)) }));

            // Closes February; after this a stamp at 16:45 on the same day must throw.
            Ze.MonatsabschlussSpeichern(ma, new DateTime(2023, 2, 1), null, "Februar", new List<ZuschlagProTag>());
            Assert.Throws<Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException>(() => Buche(ma, zeitpunkt.AddHours(9), false));
        }

        [Fact]
        public void ABreakStartMarksTheEmployeePausedUntilTheBreakEnds()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Status");
            // Stamps are booked just before the current time, so the current status reflects them.
            DateTime jetzt = DateTime.Now;
            Assert.Equal(UserStatus.Abwesend, Ze.GetCurrentStatus((long)ma.ID));
            Buche(ma, jetzt.AddMinutes(-30), true);
            Assert.Equal(UserStatus.Anwesend, Ze.GetCurrentStatus((long)ma.ID));
            // Type 1 is the break type here: its start gives Pause and its end gives Anwesend
            // again.
            Buche(ma, jetzt.AddMinutes(-10), true, 1);
            Assert.Equal(UserStatus.Pause, Ze.GetCurrentStatus((long)ma.ID));
            Buche(ma, jetzt.AddMinutes(-5), false, 1);
            Assert.Equal(UserStatus.Anwesend, Ze.GetCurrentStatus((long)ma.ID));
        }

        [Fact]
        public void StartsAndEndsArePairedAndWorkBeyondTheMaximumIsFlagged()
        {
            Mitarbeiter ma = NeuerMitarbeiter("Paare");
            // Caps Monday at 10 hours; 6:00 to 17:00 is 11 hours, so the flag must be set.
            WorkDaysDB.SaveMaxArbeitsZeit(ma.ID, WorkWeekDay.Monday, 10);
            DateTime montag = new DateTime(2023, 10, 9);
            Buche(ma, montag.AddHours(6), true);
            Buche(ma, montag.AddHours(17), false);
            Buche(ma, montag.AddHours(18), true);
            List<ZeiterfassungZeitstempel> stempel = Ze.getZeitstempelFuerNurTag(ma.ID, new DateTimeOffset(montag), new DateTimeOffset(montag.AddDays(1)));
            Assert.Equal(3, stempel.Count);

            bool zuLang = false;
            ZeiterfassungZeitstempel ende = Ze.GetMatchingEndTimeStampID(stempel[0].Entry, null, stempel, ref zuLang);
            Assert.Same(stempel[1], ende);
            Assert.True(zuLang);
            Assert.Same(stempel[0], Ze.GetMatchingStartTimeStampID(stempel[1].Entry, null, stempel, ref zuLang));

            bool offen = false;
            // The start at 18:00 has no end after it, so no match is found and the flag stays
            // false.
            Assert.Null(Ze.GetMatchingEndTimeStampID(stempel[2].Entry, null, stempel, ref offen));
            Assert.False(offen);
            Assert.Equal(new KeyValuePair<WorkWeekDay, double>(WorkWeekDay.Monday, 10), Ze.GetMaxArbeitsZeit(ma.ID).Single());
        }
    }
}
