/*
 * Checks two month calculations of time tracking against bookings made through the shared test
 * helpers: the automatic break deduction of a day and the overtime account of a month. The break
 * tests first give an employee's department its own deduction bands, then book single days through
 * Arbeitstag and read the day's worked time back. Each case gets its own date, so bookings never
 * mix. The overtime tests book the same ten hours for fresh employees with different settings and
 * read the month report, so only the settings differ between the results.
 */
using System;
using System.Collections.Generic;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;
using Xunit;
using static QuavaTor.Tests.Zeiterfassung.ZeTestDaten;

namespace QuavaTor.Tests.Zeiterfassung
{
    /// <summary>
    /// The automatic break deduction and the overtime account of a month.
    /// </summary>
    [Collection("Database")]
    public class ArbeitszeitRegelnTests
    {
        /// <summary>
        /// 2 October 2023 is a Monday; the break tests use it and the four days after it, Monday to
        /// Friday, one working day per case.
        /// </summary>
        private static readonly DateTime Montag = new DateTime(2023, 10, 2);

        public ArbeitszeitRegelnTests(DatabaseFixture db)
        {
        }

        /// <summary>
        /// The employee's department keeps its own break rules: above 6 h 0:30, above 9 h 0:45
        /// (juveniles: above 4.5 h 1:00).
        /// </summary>
        private static Mitarbeiter MitPausenregeln(string name, Action<MitarbeiterEinstellungen> einstellungen = null)
        {
            Mitarbeiter ma = NeuerMitarbeiter(name, 480, einstellungen);
            Abteilung abteilung = new Abteilung { ID = ma.OrgUnit.ID, Bezeichnung = ma.OrgUnit.Name };
            // Saved with PauseSettingsParent false before the bands, so the department holds break
            // settings of its own; the start and end texts are left empty.
            AbteilungEinstellungen ae = new AbteilungEinstellungen { PauseSettingsParent = false, AnfangsZeitText = "", EndeZeitText = "" };
            EinstellungenDB.AbteilungEinstellungenSpeichern(ae, abteilung);
            DateTime gueltig = new DateTime(2023, 1, 1);
            // azBis null leaves the upper band open. Both bands apply from 1 January 2023, which
            // is before every day booked here.
            Ze.AbteilungEinstellungAutoPausenabzuegeStandardSpeichern(new List<PausenabzugDefinition>
            {
                new PausenabzugDefinition { azVon = 6, azBis = 9, pausenabzug = 0.5, gueltigVon = gueltig },
                new PausenabzugDefinition { azVon = 9, azBis = null, pausenabzug = 0.75, gueltigVon = gueltig }
            }, ma.OrgUnit.ID);
            Ze.AbteilungEinstellungAutoPausenabzuegeJugendlicheSpeichern(new List<PausenabzugDefinition>
            {
                new PausenabzugDefinition { azVon = 4.5, azBis = null, pausenabzug = 1, gueltigVon = gueltig }
            }, ma.OrgUnit.ID);
            // Runs after both saves, so the unit's cached settings hold the new bands before any
            // day is computed.
            Ze.CacheUpdate_Unit(ma.OrgUnit.ID);
            return ma;
        }

        /// <summary>
        /// Books come at von and leave at bis, both in hours after midnight of tag, with an
        /// optional break booked as a second pair carrying the extra argument 1. Returns the day's
        /// worked time as the month report computes it. pauseBis is read only when pauseVon has a
        /// value, and must then be given too. Example: von 8, bis 14.25 books 8:00 to 14:15.
        /// </summary>
        private static TimeSpan Arbeitstag(Mitarbeiter ma, DateTime tag, double von, double bis, double? pauseVon = null, double? pauseBis = null)
        {
            Buche(ma, tag.AddHours(von), true);
            if (pauseVon.HasValue)
            {
                Buche(ma, tag.AddHours(pauseVon.Value), true, 1);
                Buche(ma, tag.AddHours(pauseBis.Value), false, 1);
            }
            // Leave is booked last, after the break pair, so the stamps stay in time order.
            Buche(ma, tag.AddHours(bis), false);
            return Tag(ma, tag).Tagesarbeitszeit;
        }

        [Fact]
        public void TheMissingBreakIsDeductedInProportionToTheTimeAboveTheBand()
        {
            Mitarbeiter ma = MitPausenregeln("Anteilig");
            // 7:00 worked: the whole 0:30 of the band.
            Assert.Equal(TimeSpan.FromHours(6.5), Arbeitstag(ma, Montag, 8, 15));
            // 6:15: only the 0:15 above 6 h.
            Assert.Equal(TimeSpan.FromHours(6), Arbeitstag(ma, Montag.AddDays(1), 8, 14.25));
            // 9:10: the lower band's 0:30 and the 0:10 above 9 h.
            Assert.Equal(TimeSpan.FromHours(8.5), Arbeitstag(ma, Montag.AddDays(2), 8, 17 + 1.0 / 6));
            // A booked break of 0:30 leaves nothing to deduct.
            Assert.Equal(TimeSpan.FromHours(6.5), Arbeitstag(ma, Montag.AddDays(3), 8, 15, 12, 12.5));
            // The booked 0:30 covers the band, so no automatic deduction is recorded for that day
            // at all, not even a zero.
            Assert.Null(Tag(ma, Montag.AddDays(3)).DauerAutomatischerPausenabzug);
            // 5:00: below every band.
            Assert.Equal(TimeSpan.FromHours(5), Arbeitstag(ma, Montag.AddDays(4), 8, 13));
        }

        [Fact]
        public void TheFullMethodDeductsTheWholeBreakAndJuvenilesHaveTheirOwnRules()
        {
            // BerechnungsverfAutomPausenabzug = 2 deducts the band's full 0:30 once 6 h are
            // passed. 6:15 worked leaves 5:45, where the proportional method of the test above
            // leaves 6:00.
            Mitarbeiter voll = MitPausenregeln("Vollstaendig", me => me.BerechnungsverfAutomPausenabzug = 2);
            Assert.Equal(TimeSpan.FromHours(5.75), Arbeitstag(voll, Montag, 8, 14.25));

            // With Jugendlicher set, the juvenile band applies. 6:00 worked is above 4.5 h, so the
            // whole hour is deducted and 5:00 remains.
            Mitarbeiter jung = MitPausenregeln("Jugendlich", me => me.Jugendlicher = true);
            Assert.Equal(TimeSpan.FromHours(5), Arbeitstag(jung, Montag, 8, 14));
        }

        /// <summary>
        /// Ten hours booked in a month without target time, under the overtime settings given.
        /// </summary>
        private static MonatsAllWerte ZehnStundenPlus(string name, Action<MitarbeiterEinstellungen> einstellungen)
        {
            // A target of 0 makes every booked hour overtime. 4 h on 6 June and 6 h on 7 June 2023
            // give the 10 h the tests start from.
            Mitarbeiter ma = NeuerMitarbeiter(name, 0, einstellungen);
            Buche(ma, new DateTime(2023, 6, 6, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 6, 6, 12, 0, 0), false);
            Buche(ma, new DateTime(2023, 6, 7, 8, 0, 0), true);
            Buche(ma, new DateTime(2023, 6, 7, 14, 0, 0), false);
            return Ze.GetData4Monatsbericht(ma, new DateTime(2023, 6, 1), false);
        }

        [Fact]
        public void OvertimeExpiresIsCappedPerMonthAndAtTheAccountMaximum()
        {
            // With no overtime settings, all 10 h show as difference and stay on the account,
            // compared to six decimal places.
            MonatsAllWerte frei = ZehnStundenPlus("Plus", me => { });
            Assert.Equal(TimeSpan.FromHours(10), frei.DiffArbeitszeit);
            Assert.Equal(10, frei.StandardkontoAktuell, 6);

            // UeberstundenVerfall = 2 takes 2 of the 10 h as expired, leaving 8.
            MonatsAllWerte verfall = ZehnStundenPlus("Verfall", me => me.UeberstundenVerfall = 2);
            Assert.Equal(2, verfall.Verfallen, 6);
            Assert.Equal(8, verfall.StandardkontoAktuell, 6);

            // Expiry comes first and the monthly cap acts on what is left: 10 - 2 = 8, capped at
            // 5, so 3 h are cut.
            MonatsAllWerte kappung = ZehnStundenPlus("Kappung", me => { me.UeberstundenVerfall = 2; me.UeberstundenMonatMax = 5; });
            Assert.Equal(3, kappung.Gekappt, 6);
            Assert.Equal(5, kappung.StandardkontoAktuell, 6);

            // An account maximum of 4 removes the 6 h above it, reported apart from expiry in
            // Verfall_KontoMax.
            MonatsAllWerte kontoMax = ZehnStundenPlus("KontoMax", me => me.UeberstundenkontoMax = 4);
            Assert.Equal(6, kontoMax.Verfall_KontoMax, 6);
            Assert.Equal(4, kontoMax.StandardkontoAktuell, 6);
        }

        [Fact]
        public void UndertimeCountsOnlyWhenMinusHoursAreSettled()
        {
            DateTime august = new DateTime(2023, 8, 1);
            // August 2023 has 23 working days of 1 h; nothing is booked.
            Mitarbeiter verrechnet = NeuerMitarbeiter("Minus", 60, me => me.ZeiterfassungAktivSeit = new DateTimeOffset(august));
            MonatsAllWerte minus = Ze.GetData4Monatsbericht(verrechnet, august, false);
            Assert.Equal(TimeSpan.FromHours(23), minus.SollArbeitszeit);
            Assert.Equal(-23, minus.StandardkontoAktuell, 6);

            // With MinusstundenVerrechnen false, the same 23 missing hours leave the account at 0
            // instead of -23.
            Mitarbeiter nicht = NeuerMitarbeiter("OhneMinus", 60, me => { me.ZeiterfassungAktivSeit = new DateTimeOffset(august); me.MinusstundenVerrechnen = false; });
            Assert.Equal(0, Ze.GetData4Monatsbericht(nicht, august, false).StandardkontoAktuell, 6);
        }
    }
}
